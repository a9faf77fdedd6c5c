using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// A control that provides an enumerable list.
    /// </summary>
    public class RegistryStackRegistryTree : VectorSettingsRegistryTree
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryStackRegistryTree" /> class.
        /// </summary>
        /// <param name="id">The function id.</param>
        /// <param name="autoSection">The auto section.</param>
        /// <param name="names">The names.</param>
        public RegistryStackRegistryTree(FunctionId id, AutoSection autoSection = AutoSection.None,
            string[] names = null) :
            base(new FunctionSiteRegistryTree(id, autoSection, names, CreateDisplay))
        {
        }

        /// <summary>
        /// Creates the display for the function.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <returns></returns>
        private static IconQueueRegistryTree CreateDisplay(ToolboxTableRegistryTree function)
        {
            // The display is built through the delegate passed to the base, so it receives the
            // function that owns it.
            return new DockingPaneQueueRegistryTree(function, null);
        }
    }
}
