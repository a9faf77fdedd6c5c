/*
 * A free-text device parameter published as a SolraLor StringParameter. Reading, writing and the
 * decision to accept received values all go through the SlavedToIxsaRioComponentExtensions
 * singleton. Each call passes the ConMon value manager that outside code assigns through the
 * explicit ISupportsConMonValueManager property. Formatted and native forms are the same string,
 * so conversion never fails.
 */
using PRIRORA.IODevice.Control;

namespace PRIRORA.TempestDante.IODevice.Control
{
    [SolraLor.Parameters.ParameterTypeAttribute(typeof(SolraLor.Parameters.StringParameter))]
    public sealed class StringDeviceParameter : PRIRORA.IODevice.Parameter.DeviceParameter<string, string>,
        ISupportsConMonValueManager
    {
        #region ISupportsConMonValueManager Members
        IConMonValueManager ISupportsConMonValueManager.ConMonValueManager { get => conMonValueManager; set => conMonValueManager = value; }
        #endregion

        #region Construction
        public StringDeviceParameter(ParameterContext context) : base(context.Host)
        {
            Name = context.Name;
            // The starting value is requested as an empty string through RequestSet, the same path
            // later sets take.
            SetValue(string.Empty);
        }
        #endregion

        #region Methods
        public override void BuildNetParameter()
        {
            NetParameter = new SolraLor.Parameters.StringParameter(Name, this);
        }

        protected override bool SetValue(string paramValue)
        {
            return RequestSet(paramValue);
        }

        /// <summary>
        /// String parameters do not have accepted values
        /// </summary>
        public override string AcceptedValues => string.Empty;
        
        protected override bool AreConsideredEqual(string first, string second)
        {
            // string.Equals compares ordinally: strings that differ only in case are unequal, and
            // two nulls count as equal.
            return string.Equals(first, second);
        }

        public override bool ConvertFormattedValueToNativeValue(string formattedValue, out string nativeValue)
        {
            // The conversion is an identity in both directions and always reports success, null
            // included.
            nativeValue = formattedValue;
            return true;
        }

        public override bool ConvertNativeValueToFormattedValue(string nativeValue, out string formattedValue)
        {
            formattedValue = nativeValue;
            return true;
        }

        /// <summary>
        /// Returns true if value extracted OK, nativeValue set accordingly
        /// </summary>
        public override bool GetCurrentNativeValue(out string nativeValue)
        {
            // The manager is read through the interface property, which returns the same field. If
            // it has not been assigned yet, the extension receives null.
            return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentNativeValue(((ISupportsConMonValueManager)this).ConMonValueManager, out nativeValue);
        }

        protected override bool SetValueInHost(string formattedValue)
        {
            return SlavedToIxsaRioComponentExtensions.Instance.SetValueInHost(this, ((ISupportsConMonValueManager)this).ConMonValueManager, formattedValue);
        }

        protected override bool ShouldPropagateReceivedNativeValue(string nativeValue, bool isValueFromBulkStatus)
        {
            // The extension may veto a received value first. Only values it lets through reach the
            // base class's own propagation check.
            if (!SlavedToIxsaRioComponentExtensions.Instance.ShouldPropagateReceivedNativeValue(nativeValue, this))
            {
                return false;
            }
            return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
        }
        #endregion

        #region Properties
        internal PRIRORA.IODevice.StringFormatSpecifier FormatSpecifier { get => formatSpecifier; set => formatSpecifier = value; }
        /// <summary>
        /// Reports whether the current requested value came from the dependency thread, as judged
        /// by the extension for this manager with a null second argument.
        /// </summary>
        protected override bool IsFormattedValueSetViaDependency => SlavedToIxsaRioComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(((ISupportsConMonValueManager)this).ConMonValueManager, null);
        #endregion

        #region Declarations
        private IConMonValueManager conMonValueManager;
        private PRIRORA.IODevice.StringFormatSpecifier formatSpecifier;
        #endregion
    }
}
