using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A base control that provides a boolean value.
    /// </summary>
    /// <typeparam name="T">The type of control to use, either a Button or Switch style control.</typeparam>
    public abstract class SymbolCollectionRegistryTree<T> : SolutionStackRegistryTree<bool> where T : struct
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SymbolCollectionRegistryTree{T}"/> class.
        /// </summary>
        /// <param name="control">The controlled function.</param>
        protected SymbolCollectionRegistryTree(ReferenceStackRegistryTree<T> control)
            : base(control)
        {
        }
    }
}
