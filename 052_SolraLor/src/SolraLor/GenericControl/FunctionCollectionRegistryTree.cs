using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A control that provides a boolean value.
    /// </summary>
    public class FunctionCollectionRegistryTree : SolutionStackRegistryTree<bool>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionCollectionRegistryTree"/> class.
        /// </summary>
        /// <param name="control">The controlled function.</param>
        public FunctionCollectionRegistryTree(ActionQueueRegistryTree control)
            : base(control)
        {
        }
    }
}
