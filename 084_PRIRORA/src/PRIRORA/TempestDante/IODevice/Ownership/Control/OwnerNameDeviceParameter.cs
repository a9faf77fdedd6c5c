/*
 * Exposes the owner's name as a string parameter whose native value is an Owner. Writes turn the
 * name into an OwnerName, resolve it to an owner ID with the injected OwnershipResolver, build an
 * Owner at OwnerLevel and submit it with the conmon value manager through
 * SlavedToIxsaRioComponentExtensions. Reads render the current owner's Name, with an empty string
 * for no owner. The nested Factory hands one resolver to every parameter it builds.
 */
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Ownership.Control
{
    [ParameterType(typeof(OwnerNameParameter))]
    public sealed class OwnerNameDeviceParameter : DeviceParameter<Owner, string>, ISupportsConMonValueManager
    {
        #region Constructors

        public OwnerNameDeviceParameter(ParameterContext context, OwnershipResolver ownershipResolver)
            : base(context.Host)
        {
            _OwnershipResolver = ownershipResolver;

            Name = context.Name;
            // An empty string passes the null check in SetValue, so construction issues RequestSet
            // with an empty name; converting an empty name to an Owner returns false.
            SetValue(string.Empty);
        }

        #endregion

        #region Context

        IConMonValueManager ISupportsConMonValueManager.ConMonValueManager
        {
            get { return _conMonValueManager; }
            set { _conMonValueManager = value; }
        }

        #endregion

        #region DeviceParameter

        public override void BuildNetParameter()
        {
            NetParameter = new OwnerNameParameter(Name, this);
        }

        #endregion

        #region Parameter<string>

        /// <summary>
        /// No keyword list is offered; SetValue accepts any non-null string.
        /// </summary>
        public override string AcceptedValues => string.Empty;

        #region Set Value

        protected override bool SetValue(string paramValue)
        {
            return paramValue != null && RequestSet(paramValue);
        }

        #endregion

        protected override bool AreConsideredEqual(string first, string second)
        {
            return string.Equals(first, second);
        }

        /// <summary>
        /// Null or empty names fail. A name that OwnerName.StringDefinesValidName rejects is not an
        /// error: it is replaced by OwnerName.None and resolved as such, so the result depends on
        /// what the resolver returns for OwnerName.None. A null ID from the resolver fails the
        /// conversion.
        /// </summary>
        public override bool ConvertFormattedValueToNativeValue(string formattedValue, out Owner nativeValue)
        {
            nativeValue = null;

            var formattedName = formattedValue;

            if (string.IsNullOrEmpty(formattedName))
                return false;

            var ownerName = OwnerName.StringDefinesValidName(formattedName) ? new OwnerName(formattedName) : OwnerName.None;

            var ownerId = _OwnershipResolver.Resolve(ownerName);

            if (ownerId == null)
                return false;

            nativeValue = new Owner(ownerId, ownerName, OwnerLevel);
            return true;
        }

        /// <summary>
        /// Always succeeds; a null owner renders as an empty string.
        /// </summary>
        public override bool ConvertNativeValueToFormattedValue(Owner nativeValue, out string formattedValue)
        {
            formattedValue = nativeValue != null ? nativeValue.Name.ToString() : string.Empty;
            return true;
        }

        public override bool GetCurrentNativeValue(out Owner nativeValue)
        {
            return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentNativeValue<Owner>(((ISupportsConMonValueManager) this).ConMonValueManager, out nativeValue);
        }

        protected override bool IsFormattedValueSetViaDependency =>
            SlavedToIxsaRioComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(
                ((ISupportsConMonValueManager) this).ConMonValueManager, null);

        /// <summary>
        /// A failed conversion returns false before anything is submitted; otherwise the result is
        /// whether the extension accepted the request.
        /// </summary>
        protected override bool SetValueInHost(string formattedValue)
        {
            if (!ConvertFormattedValueToNativeValue(formattedValue, out Owner owner))
                return false;

            ISupportsConMonValueManager supportsContext = this;
            return
                SlavedToIxsaRioComponentExtensions.Instance.SetValueInHost<Owner>(this, supportsContext.ConMonValueManager, owner);
        }

        /// <summary>
        /// The extension's filter runs first, and only values it passes reach the base class's
        /// check.
        /// </summary>
        protected override bool ShouldPropagateReceivedNativeValue(
            Owner nativeValue, bool isValueFromBulkStatus)
        {
            if (!SlavedToIxsaRioComponentExtensions.Instance.ShouldPropagateReceivedNativeValue<Owner, string>(nativeValue, this))
                return false;

            return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
        }
        #endregion

        #region ParameterFactory

        /// <summary>
        /// Holds one resolver and passes it to every parameter it builds; behaviours are ignored.
        /// </summary>
        public sealed class Factory : ParameterFactory
        {
            private readonly OwnershipResolver _OwnershipResolver;

            public Factory(OwnershipResolver ownershipResolver)
            {
                _OwnershipResolver = ownershipResolver;
            }

            protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                return new OwnerNameDeviceParameter(context, _OwnershipResolver);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Level stamped on every Owner this parameter builds.
        /// </summary>
        public const uint OwnerLevel = 0;
        private readonly OwnershipResolver _OwnershipResolver;
        private IConMonValueManager _conMonValueManager;

        #endregion
    }
}
