/*
 * A node in the soft-key menu tree holding one optional item and an ordered list of child nodes;
 * the list is created empty here, so Children is never null.
 */
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes.MiscAssignerArgs
{
    public class SoftKeyFunctionMenuNode
    {
        public SoftKeyFunctionMenuNode(SoftKeyFunctionMenuItem item)
        {
            m_item = item;
            m_children = new List<SoftKeyFunctionMenuNode>();
        }

        public SoftKeyFunctionMenuItem Item
        {
            get { return m_item; }
        }

        /// <summary>
        /// Returns the live list, so any change made through it alters this node.
        /// </summary>
        public List<SoftKeyFunctionMenuNode> Children
        {
            get { return m_children; }
        }

        public void AddChild(SoftKeyFunctionMenuNode child)
        {
            m_children.Add(child);
        }

        private SoftKeyFunctionMenuItem m_item;
        private List<SoftKeyFunctionMenuNode> m_children;
    }
}
