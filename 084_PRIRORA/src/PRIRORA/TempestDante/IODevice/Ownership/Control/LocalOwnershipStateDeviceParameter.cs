/*
 * Exposes a device's ownership as an OwnershipState enum parameter backed by a native Owner value,
 * translating between the two by comparing against the owner that LocalHostOwnership builds for
 * the local host. Writes arrive as text through SetValue or directly through RequestSet, snapshots
 * are filtered by ShouldApplySnapshot, and SetValueInHost converts the state to an Owner and
 * submits it through SlavedToIxsaRioComponentExtensions. Reads come back through
 * GetCurrentNativeValue and ConvertNativeValueToFormattedValue. Every read and write passes the
 * conmon value manager assigned through ISupportsConMonValueManager. When the configured ownership
 * name changes, the current owner is reprocessed so the state follows the new local identity.
 */
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.TempestDante.IODevice.Ownership.Control
{
    public sealed class LocalOwnershipStateDeviceParameter
        : DeviceParameter<Owner, OwnershipState>,
            ISupportsConMonValueManager
    {
        /// <summary>
        /// Verbose level logs each received and local owner; whether Warning is enabled also
        /// decides if the ID/name mismatch check in ConvertNativeValueToFormattedValue runs at all.
        /// </summary>
        private static readonly SeverityTraceSource
            _TraceSource = new SeverityTraceSource("LocalOwnershipStateDeviceParameter", SourceLevels.Information);

        /// <summary>
        /// Space-separated list of every OwnershipState name, built once by the static constructor
        /// and returned by AcceptedValues.
        /// </summary>
        private static readonly string _AcceptedKeywords;

        private IConMonValueManager _conMonValueManager;

        static LocalOwnershipStateDeviceParameter()
        {
            _AcceptedKeywords = PRIRORA.UtilsLib.EnumerableExtensions.AsString(Enum.GetNames(typeof(OwnershipState)), false, false, " ");

            // Registers EnumParameter<OwnershipState>, the type BuildNetParameter creates, with
            // Parameter's known types.
            Parameter.AddKnownTypes(typeof(EnumParameter<OwnershipState>));
        }

        public LocalOwnershipStateDeviceParameter(ParameterContext context) : base(context.Host)
        {
            // Ties this instance to the process-wide ConfiguredOwnershipProvider, so a rename of
            // the local owner reaches OnOwnershipNameChanged.
            ConfiguredOwnershipProvider.Instance.OwnershipNameChanged += OnOwnershipNameChanged;

            Name = context.Name;
        }

        /// <summary>
        /// Whether an owner counts as OwnedByMe depends on the local owner, which a name change
        /// alters, so the current Owner is fed back through ProcessNativeValue; nothing happens
        /// when no current value can be read.
        /// </summary>
        private void OnOwnershipNameChanged(object sender, EventArgs e)
        {
            if (GetCurrentNativeValue(out Owner owner))
                ProcessNativeValue(owner, false);
        }

        #region Context

        IConMonValueManager ISupportsConMonValueManager.ConMonValueManager
        {
            get { return _conMonValueManager; }
            set { _conMonValueManager = value; }
        }

        #endregion

        public override void BuildNetParameter()
        {
            NetParameter = new EnumParameter<OwnershipState>(Name, this);
        }

        #region Parameter<OwnershipState>

        #region Set Value

        /// <summary>
        /// Only OwnedByMe snapshots are applied, and only if nothing has been confirmed yet or the
        /// confirmed state is NotOwned or NotOwnable. Example: a snapshot of OwnedByMe while the
        /// device has confirmed OwnedBySomeoneElse returns false, so the snapshot does not claim a
        /// domain another owner holds.
        /// </summary>
        protected override bool ShouldApplySnapshot(OwnershipState value)
        {
            if (!base.ShouldApplySnapshot(value))
                return false;

            if (value != OwnershipState.OwnedByMe)
                return false;

            if (!ReceivedAnyConfirmedValue)
                return true;

            var addOwnedBySomeoneElse = false;
            var validStates = new List<OwnershipState> {OwnershipState.NotOwned, OwnershipState.NotOwnable};
            if (addOwnedBySomeoneElse)
                validStates.Add(OwnershipState.OwnedBySomeoneElse);

            return validStates.Contains(ConfirmedFormattedValue);
        }

        /// <summary>
        /// Input must parse as an OwnershipState via Enum.TryParse, which is case-sensitive here
        /// and also accepts integer strings; a parse failure returns false without calling
        /// RequestSet.
        /// </summary>
        protected override bool SetValue(string paramValue)
        {
            return Enum.TryParse(paramValue, out OwnershipState ownershipState) && RequestSet(ownershipState);
        }

        #endregion

        public override string AcceptedValues => _AcceptedKeywords;


        protected override bool AreConsideredEqual(OwnershipState first, OwnershipState second)
        {
            return first == second;
        }

        /// <summary>
        /// Only NotOwned and OwnedByMe have a native form: NotOwned becomes Owner.None and
        /// OwnedByMe becomes the local host's owner, failing if BuildOwner returns null. The two
        /// states describing other owners return false with a null owner because there is no Owner
        /// to write, and values outside the enum throw.
        /// </summary>
        public override bool ConvertFormattedValueToNativeValue(OwnershipState formattedValue, out Owner nativeValue)
        {
            switch (formattedValue)
            {
                case OwnershipState.NotOwned:
                    nativeValue = Owner.None;
                    return true;

                case OwnershipState.OwnedByMe:
                    nativeValue = LocalHostOwnership.Instance.BuildOwner();
                    return nativeValue != null;

                case OwnershipState.OwnedBySomeoneElse:
                case OwnershipState.NotOwnable:
                    nativeValue = null;
                    return false;

                default:
                    throw new ArgumentOutOfRangeException(nameof(formattedValue));
            }
        }

        /// <summary>
        /// A null owner yields NotOwned but returns false; Owner.None maps to NotOwnable; any other
        /// owner is compared with a freshly built local owner, giving OwnedByMe when equal and
        /// OwnedBySomeoneElse otherwise.
        /// </summary>
        public override bool ConvertNativeValueToFormattedValue(Owner nativeValue, out OwnershipState formattedValue)
        {
            _TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Received Owner: {0}", nativeValue);
            if (nativeValue == null)
            {
                formattedValue = OwnershipState.NotOwned;
                return false;
            }

            if (nativeValue.Equals(Owner.None))
            {
                formattedValue = OwnershipState.NotOwnable;
            }
            else
            {
                var localOwner = LocalHostOwnership.Instance.BuildOwner();
                _TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Local Owner: {0}", localOwner);

                // Warns only when exactly one of ID and name differs, for example the same ID
                // under another name; when both differ it is treated as a different owner and
                // nothing is logged.
                if ((localOwner != null) && _TraceSource.Switch.ShouldTrace(TraceEventType.Warning))
                {
                    var idMismatch = !nativeValue.Id.Equals(localOwner.Id);
                    var nameMismatch = !nativeValue.Name.Equals(localOwner.Name);

                    if (idMismatch != nameMismatch)
                    {
                        var property = idMismatch ? "on ID" : "on Name";
                        var values =
                            idMismatch
                                ? $"{nativeValue.Id} != {localOwner.Id}"
                                : $"{nativeValue.Name} != {localOwner.Name}";
                        _TraceSource.TraceEvent(
                            TraceEventType.Warning, 0, "Ownership Mismatch {0}: {1}", property, values);
                    }
                }

                formattedValue = nativeValue.Equals(localOwner)
                                     ? OwnershipState.OwnedByMe : OwnershipState.OwnedBySomeoneElse;
            }

            return true;
        }

        public override bool GetCurrentNativeValue(out Owner nativeValue)
        {
            return SlavedToIxsaRioComponentExtensions.Instance.GetCurrentNativeValue<Owner>(((ISupportsConMonValueManager)this).ConMonValueManager, out nativeValue);
        }

        /// <summary>
        /// Conversion runs first, so requests for OwnedBySomeoneElse or NotOwnable fail here
        /// without contacting the host. The result reports whether the request was submitted.
        /// </summary>
        protected override bool SetValueInHost(OwnershipState formattedValue)
        {
            if (!ConvertFormattedValueToNativeValue(formattedValue, out Owner owner))
                return false;

            TraceOwnershipChange(owner);

            var requestedAction = SlavedToIxsaRioComponentExtensions.Instance.SetValueInHost<Owner>(this, ((ISupportsConMonValueManager)this).ConMonValueManager, owner);

            if (!requestedAction)
            {
                _TraceSource.TraceEvent(
                    TraceEventType.Warning, 0,
                    "Failed to submit request to change ownership state of {0} to {1}.", Host, owner);
            }

            return requestedAction;
        }

        /// <summary>
        /// Filters incoming values first through the extension, then through the base class.
        /// </summary>
        protected override bool ShouldPropagateReceivedNativeValue(
            Owner nativeValue, bool isValueFromBulkStatus)
        {
            if (!SlavedToIxsaRioComponentExtensions.Instance.ShouldPropagateReceivedNativeValue<Owner, OwnershipState>(nativeValue, this))
                return false;

            // Bulk-status updates are dropped when they match a transient state behind a locally
            // set value: with a set value of OwnedByMe, incoming NotOwned or OwnedByMe is dropped;
            // with NotOwned, incoming OwnedByMe is dropped. Example: after RequestSet(NotOwned), a
            // bulk status still naming the local owner is ignored, but one naming another owner
            // propagates.
            if (isValueFromBulkStatus && HasSetFormattedValue)
            {
                // Unlike ConvertNativeValueToFormattedValue, Owner.None is classified as NotOwned
                // in this comparison.
                var newFormattedValue =
                    nativeValue.Equals(Owner.None) ? OwnershipState.NotOwned :
                        ((nativeValue.Equals(LocalHostOwnership.Instance.BuildOwner())) ? OwnershipState.OwnedByMe :
                             OwnershipState.OwnedBySomeoneElse);

                // The FormatedValue of this Ownership Parameter was set so false positive Ownership value updated events don't propagate!
                if (newFormattedValue == OwnershipState.NotOwned || newFormattedValue == OwnershipState.OwnedByMe)
                {
                    if (FormattedValue == OwnershipState.OwnedByMe)
                        return false;
                }

                if (newFormattedValue == OwnershipState.OwnedByMe && FormattedValue == OwnershipState.NotOwned)
                    return false;
            }

            return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
        }

        protected override bool IsFormattedValueSetViaDependency
            => SlavedToIxsaRioComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(((ISupportsConMonValueManager)this).ConMonValueManager, null);

        #endregion

        #region Private

        /// <summary>
        /// Logs a claim for any owner whose Id is not OwnerId.None and a release otherwise;
        /// SetValueInHost only calls this after a successful conversion, which yields a non-null
        /// owner.
        /// </summary>
        private void TraceOwnershipChange(Owner owner)
        {
            PriroraAssert.Assert(owner != null, "owner != null");

            var operationAcronym
                = owner.Id != OwnerId.None ? "Making local host the owner" : "Releasing ownership";

            _TraceSource.TraceEvent(
                TraceEventType.Information, 0, "{0} of {1}.", operationAcronym, Host);
        }

        #endregion

        /// <summary>
        /// Ignores behaviours and builds a new parameter from each context.
        /// </summary>
        public sealed class Factory : ParameterFactory
        {
            #region ParameterFactory

            protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                return new LocalOwnershipStateDeviceParameter(context);
            }

            #endregion
        }
    }
}
