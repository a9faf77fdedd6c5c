/*
 * Work item that stores a root tree type and a node guid. AddWindow hands both to
 * PluginSettings.ResolveCommand, which finds the node in the tree and reports summaries of its
 * direct children. No tree is built along this path, so a tree that is not yet built produces only
 * status messages.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.UtilsLib;

namespace AssignerGroups
{
    class OutlineScope : DeviceHelper
    {
        private RootNodeType m_rootNodeType;
        private int m_nodeGuid;

        public OutlineScope(RootNodeType rootNodeType, int nodeGuid)
        {
            this.RootNodeType = rootNodeType;
            this.NodeGuid = nodeGuid;
        }

        private RootNodeType RootNodeType
        {
            get { return this.m_rootNodeType; }
            set { this.m_rootNodeType = value; }
        }

        private int NodeGuid
        {
            get { return this.m_nodeGuid; }
            set { this.m_nodeGuid = value; }
        }

        public void AddWindow()
        {
            Singleton<PluginSettings>.Instance.ResolveCommand(RootNodeType, NodeGuid);
        }
    }
}
