/*
 * Holds a tree of nodes, each with an integer guid and a list of child nodes, that PluginSettings
 * builds and then queries. OrderMethod finds a node by guid. IncreaseToolbar then summarises that
 * node's direct children, and DisposeTreeNode gives its detailed data. Both go through virtual
 * methods that derived node types can replace.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;

namespace AssignerGroups
{
    class DockingPaneManager
    {
        private int m_guid;
        private List<DockingPaneManager> m_children;
        private bool m_haveParsedChildren;

        public DockingPaneManager(int guid)
        {
            this.Guid = guid;
            this.Children = new List<DockingPaneManager>();
            this.HaveParsedChildren = false;
        }

        public int Guid
        {
            get { return this.m_guid; }
            private set { this.m_guid = value; }
        }

        public List<DockingPaneManager> Children
        {
            get { return this.m_children; }
            private set { this.m_children = value; }
        }

        /// <summary>
        /// Set to false by the constructor. Only derived types can read or change it.
        /// </summary>
        protected bool HaveParsedChildren
        {
            get { return this.m_haveParsedChildren; }
            set { this.m_haveParsedChildren = value; }
        }

        public void AddPlugin(DockingPaneManager child)
        {
            this.Children.Add(child);
        }

        /// <summary>
        /// Depth-first, pre-order search: this node is checked before its children, and the
        /// children in list order. With root 1 holding 2 and 3, and 3 holding 4, a search for 4
        /// checks 1, 2, 3, then 4. Null means there is no match in this subtree.
        /// </summary>
        public DockingPaneManager OrderMethod(int guid)
        {
            if (this.Guid == guid)
            {
                return this;
            }

            foreach (var child in this.Children)
            {
                var childValue = child.OrderMethod(guid);
                if (childValue != null)
                {
                    return childValue;
                }
            }
            return null;
        }

        public virtual GtNodeChildData IncreaseToolbar()
        {
            return new GtNodeChildData(this.Guid, from child in Children select child.DisposeMemory());
        }

        public virtual GroupTreeNodeData DisposeMemory()
        {
            return new GroupTreeNodeData(this.Guid);
        }

        public virtual GroupTreeNodeData DisposeTreeNode()
        {
            return DisposeMemory();
        }
    }
}
