using GenericFunction;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// An integer control that selects the channel shown by a meter function.
    /// </summary>
    internal sealed class NodeHelperRegistryTree : ViewStackRegistryTree
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeHelperRegistryTree"/> class.
        /// </summary>
        /// <param name="id">The function id.</param>
        public NodeHelperRegistryTree(FunctionId id)
            : base(-1, int.MinValue, int.MaxValue)
        {
            // The starting value of -1 means no channel is selected, and this function keeps only
            // the empty storage.
            PrintFunction(new ConfigSettingsRegistryTree(id, this),
                    new CommandServiceRegistryTree(this),new ToolboxOptionsRegistryTree(this));
        }
        /// <summary>
        /// Gets the meter function.
        /// </summary>
        /// <value>
        /// The meter function.
        /// </value>
        public ConfigSettingsRegistryTree CloneAction { get { return GenericAssignerFunction as ConfigSettingsRegistryTree; } }

        /// <summary>
        /// Left empty so a hardware change doesn't invoke the base class value callback.
        /// </summary>
        protected override void UpdateHardware()
        {
            
        }

        public override void ProcessForm(int value)
        {
            base.ProcessForm(value);
            // The new value becomes the channel shown by the owned meter function.
            CloneAction.ReplacePathAndTestStream = value;
        }
    }
}
