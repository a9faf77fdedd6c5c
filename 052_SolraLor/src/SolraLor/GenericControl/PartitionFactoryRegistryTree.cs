using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A control that provides a signed integer meter channel selection.
    /// </summary>
    internal class PartitionFactoryRegistryTree : SolutionStackRegistryTree<int>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PartitionFactoryRegistryTree"/> class.
        /// </summary>
        /// <param name="control">The controlled function.</param>
        public PartitionFactoryRegistryTree(NodeHelperRegistryTree control)
            : base(control)
        {
        }
    }
}
