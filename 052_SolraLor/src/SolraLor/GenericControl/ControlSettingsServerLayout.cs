using PRIRORA.NetworkTypes;
using GenericFunction;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Layout for the Meter gui
    /// </summary>
    internal sealed class ControlSettingsServerLayout : NodeInfoServerLayout
    {
        public ControlSettingsServerLayout(FunctionId nextPropStore)
            : base(-1, int.MinValue, int.MaxValue)
        {
            // Meters keep no stored value and do not link, so they get a stub storage and the
            // default pane.
            this.ReduceDatabase(new ToolbarLayoutServerLayout(nextPropStore, this), new StubStack(this), new DeploymentScope(this));
        }

        public ToolbarLayoutServerLayout DeployBookmark
        {
            get
            {
                return GenericAssignerFunction as ToolbarLayoutServerLayout;
            }
        }


        /// <summary>
        /// Left empty on purpose, so the base notification is suppressed.
        /// </summary>
        protected override void UpdateHardware()
        {
            //The user cannot change the value so the value control does not have to notify anybody about changed
        }

        public override void DisposeContext(int nextPropStore)
        {
            base.DisposeContext(nextPropStore);
            // A new value here also resets the meter reference level, which triggers a re-prepare
            // only if the value differs.
            DeployBookmark.AttachReference = nextPropStore;
        }
    }
}
