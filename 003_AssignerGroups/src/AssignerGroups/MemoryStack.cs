/*
 * Work item that carries a root node type. AddWindow passes that type to
 * PluginSettings.OrderDialog, which builds the tree on first use and reports its root node.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.UtilsLib;

namespace AssignerGroups
{
    class MemoryStack : DeviceHelper
    {
        private RootNodeType m_rootNodeType;

        public MemoryStack(RootNodeType rootNodeType)
        {
            this.RootNodeType = rootNodeType;
        }

        private RootNodeType RootNodeType
        {
            get { return this.m_rootNodeType; }
            set { this.m_rootNodeType = value; }
        }

        public void AddWindow()
        {
            Singleton<PluginSettings>.Instance.OrderDialog(RootNodeType);
        }
    }
}
