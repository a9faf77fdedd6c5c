using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A control that provides a momentary boolean value.
    /// </summary>
    public class ActivityServiceRegistryTree : SolutionStackRegistryTree<bool>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityServiceRegistryTree"/> class.
        /// </summary>
        /// <param name="control">The controlled function.</param>
        public ActivityServiceRegistryTree(EditorDictionaryRegistryTree control)
            : base(control)
        {
        }
    }
}
