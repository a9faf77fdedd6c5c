/*
 * A Boolean switch parameter published as a SolraLor BoolParameter and built on
 * BoolDeviceParameter. Like the string parameter, it routes value reads, host writes and filtering
 * of received values through SlavedToIxsaRioComponentExtensions with its ConMon value manager.
 */
using PRIRORA.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice.Control
{
    [SolraLor.Parameters.ParameterTypeAttribute(typeof(SolraLor.Parameters.BoolParameter))]
    public class SwitchDeviceParameter : BoolDeviceParameter, ISupportsConMonValueManager
    {
        #region ISupportsConMonValueManager Members
        IConMonValueManager ISupportsConMonValueManager.ConMonValueManager { get => conMonValueManager; set => conMonValueManager = value; }
        #endregion

        #region Construction
        public SwitchDeviceParameter(ParameterContext context, bool defaultValue = false) : base(context)
        {
            Name = context.Name;
            // The start value is written directly as the formatted value via
            // InitialiseFormattedValue, not requested as a set. With no argument, it is false.
            InitialiseFormattedValue(defaultValue);
        }
        #endregion

        #region Methods - ISupportsConMonValueManager
        public override bool GetCurrentNativeValue(out bool nativeValue)
        {
            return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentNativeValue(((ISupportsConMonValueManager)this).ConMonValueManager, out nativeValue);
        }

        protected override bool SetValueInHost(bool formattedValue)
        {
            return SlavedToIxsaRioComponentExtensions.Instance.SetValueInHost(this, ((ISupportsConMonValueManager)this).ConMonValueManager, formattedValue);
        }

        protected override bool ShouldPropagateReceivedNativeValue(bool nativeValue, bool isValueFromBulkStatus)
        {
            // The extension's veto runs before the base check. A rejected value is dropped whether
            // or not it came from bulk status.
            if (!SlavedToIxsaRioComponentExtensions.Instance.ShouldPropagateReceivedNativeValue(nativeValue, this))
            {
                return false;
            }
            return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The dependency-thread test uses the same manager and null argument as the string
        /// parameter.
        /// </summary>
        protected override bool IsFormattedValueSetViaDependency => SlavedToIxsaRioComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(((ISupportsConMonValueManager)this).ConMonValueManager, null);
        #endregion

        #region Declarations
        private IConMonValueManager conMonValueManager;
        #endregion
    }
}
