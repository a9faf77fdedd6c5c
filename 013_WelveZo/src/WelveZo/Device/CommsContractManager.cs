/*
 * Tracks the negotiation of one comms contract with a device. The constructor stores a copy of the
 * device's supported contract versions and sets a provisional target contract. The first contract
 * passed to AcceptBulkStatus is then checked against the protocol limit and those versions, which
 * moves AgreementStatus to Agreed or Failed. Each real change of AgreementStatus raises
 * AgreementStatusChanged. The Contract exposed through IProvidesCommsContract follows the status:
 * the target while pending, the received contract once agreed, and null after failure. Failed is
 * final, since AcceptBulkStatus and Abort both return false once it is reached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Device
{
    /// <summary>
    /// Represents one Comms Contract maintained with a PRIRORA ConMon Protocol server (i.e with a Dante endpoint that implements the PRIRORA ConMon vendor parameters).
    /// </summary>
    internal sealed class CommsContractManager : IdDisposable, INegotiatesCommsContract, IProvidesCommsContract
    {
        #region Fields

        /// <summary>
        /// Provisional contract offered before agreement; set to null once a received contract has
        /// been judged or the negotiation is aborted.
        /// </summary>
        private CommsContract? _targetCommsContract;
        /// <summary>
        /// First contract reported by the device; later reports are compared against it rather than
        /// negotiated again.
        /// </summary>
        private CommsContract? _receivedContract;
        private AgreementStatus _agreementStatus;
        /// <summary>
        /// Private copy of the versions passed to the constructor, so later changes to the caller's
        /// set do not affect acceptance checks; emptied on dispose.
        /// </summary>
        private readonly HashSet<Version> _commsContractVersionsSupportedByDevice;

        #endregion Fields

        #region Constructor

        private static readonly Version s_lowestDeviceContractVersion = Version.None;

        /// <summary>
        /// Fallback returned by MaxSupportedContract when the supported set is empty, built from
        /// Version.None.
        /// </summary>
        private static readonly CommsContract s_defaultProject = CommsContract.BuildWithLowestSupportedProtocolVersion(s_lowestDeviceContractVersion);

        public CommsContractManager(HashSet<Version> parameterStatesCollections)
        {
            _commsContractVersionsSupportedByDevice = new HashSet<Version>(parameterStatesCollections);
            // The target is computed from the copied set, so the copy must be made first.
            TargetCommsContract = MaxSupportedContract;
        }

        #endregion Constructor

        #region Internals

        public CommsContract TargetCommsContract
        {
            get { return _targetCommsContract; }
            private set
            {
                _targetCommsContract = value;
                Trace(TraceEventType.Verbose, "Changed to provisional contract {0}.", _targetCommsContract == null ? "none" : (object)_targetCommsContract);
            }
        }

        public CommsContract? ReceivedContract
        {
            get
            {
                return _receivedContract;
            }
            private set
            {
                // Assigning a contract equal to the stored one returns early and keeps the
                // existing reference.
                if (value.Equals(_receivedContract))
                {
                    return;
                }
                _receivedContract = value;
            }
        }

        CommsContract? IProvidesCommsContract.Contract
        {
            get
            {
                // Pending exposes the contract we propose and Agreed exposes the one the device
                // reported; any other status value throws.
                switch (AgreementStatus)
                {
                    case AgreementStatus.Pending:
                        return _targetCommsContract;
                    case AgreementStatus.Agreed:
                        return _receivedContract;
                    case AgreementStatus.Failed:
                        return null;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        public CommsContract MaxSupportedContract
        {
            get
            {
                // With no supported versions the fallback is returned; otherwise the contract is
                // built from the smallest version in the set, so a set of {2, 5} yields a contract
                // built from 2.
                if (_commsContractVersionsSupportedByDevice.Count == 0)
                {
                    return s_defaultProject;
                }
                return CommsContract.BuildWithLowestSupportedProtocolVersion(_commsContractVersionsSupportedByDevice.OrderBy(v => v).First());
            }
        }

        public AgreementStatus AgreementStatus
        {
            get
            {
                return _agreementStatus;
            }
            private set
            {
                // Only real transitions reach OnAgreementStatusChanged, so listeners are not
                // notified twice for the same status.
                if (_agreementStatus == value)
                {
                    return; // No change
                }
                _agreementStatus = value;
                OnAgreementStatusChanged();
            }
        }

        private void OnAgreementStatusChanged()
        {
            // Every defined status raises the event; Agreed and Failed also log, and the failure
            // log lists the received contract, the supported versions and the provisional
            // contract.
            switch (AgreementStatus)
            {
                case AgreementStatus.Agreed:
                    Trace(TraceEventType.Verbose, "Agreed PRIRORA ConMon Protocol contract with Dante device \"{0}\" ({1}).", DeviceName, _receivedContract);
                    RaiseAgreementStatusChanged();
                    break;

                case AgreementStatus.Failed:
                    Trace(TraceEventType.Warning, "Failed to agree PRIRORA ConMon Protocol contract with Dante device \"{0}\"; received {1}, support {2}, provisional contract was {3}.", DeviceName, _receivedContract == null ? "none" : (object)_receivedContract, _commsContractVersionsSupportedByDevice.Count > 0 ? _commsContractVersionsSupportedByDevice.AsString(false, false, ",") : "(none specified)", _targetCommsContract == null ? "none" : (object)_targetCommsContract);
                    RaiseAgreementStatusChanged();
                    break;

                case AgreementStatus.Pending:
                    RaiseAgreementStatusChanged();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public HashSet<Version> SupportedDeviceContractVersions
        {
            get
            {
                // A new set is returned on each call, so callers cannot alter the internal one.
                return new HashSet<Version>(_commsContractVersionsSupportedByDevice);
            }
        }

        public bool Abort()
        {
            // Once failed, the method returns false without notifying again; otherwise it marks
            // failure, which notifies listeners, and then drops the target.
            if (AgreementStatus == AgreementStatus.Failed)
            {
                return false;
            }
            AgreementStatus = AgreementStatus.Failed;
            TargetCommsContract = null;
            return true;
        }

        public bool AcceptBulkStatus(CommsContract contract)
        {
            if (AgreementStatus == AgreementStatus.Failed)
            {
                return false;
            }
            // The first report starts negotiation; later reports can only confirm or cancel it.
            if (_receivedContract == null)
            {
                return NegotiateContract(contract);
            }

            // A later report that differs from the first aborts the agreement, so the return below
            // becomes false; an identical report returns true only when already agreed.
            if (!contract.Equals(_receivedContract))
            {
                Trace(TraceEventType.Error, "Reported different contracts ({0} then {1}); cancelling existing agreement.", _receivedContract, contract);
                Abort();
            }

            return AgreementStatus == AgreementStatus.Agreed;
        }

        private bool NegotiateContract(CommsContract contract)
        {
            ReceivedContract = contract;
            return TryToAgreeContract();
        }

        private bool TryToAgreeContract()
        {
            try
            {
                if (IsContractAcceptable(ReceivedContract!))
                {
                    AgreementStatus = AgreementStatus.Agreed;
                    return true;
                }

                AgreementStatus = AgreementStatus.Failed;
                return false;
            }
            finally
            {
                // This runs in finally, so the provisional target is cleared whether the check
                // passes, fails or throws.
                TargetCommsContract = null;
            }
        }

        private bool IsContractAcceptable(CommsContract contract)
        {
            var maxSupportedProtocolVersion = ProtocolVersioning.HighestSupportedVersion;
            // Rejects contracts whose protocol version exceeds the highest this implementation
            // supports; an equal version passes because CompareTo returns 0.
            if (maxSupportedProtocolVersion.CompareTo(contract.ProtocolVersion) < 0)
            {
                return false; // This device implementation doesn't support a high enough protocol version.
            }

            var deviceContractVersion = contract.DeviceContractVersion;
            // With no declared versions, only the Version.None device contract version is
            // accepted.
            if (_commsContractVersionsSupportedByDevice.Count == 0)
            {
                return deviceContractVersion.Equals(s_lowestDeviceContractVersion);
            }
            return _commsContractVersionsSupportedByDevice.Contains(deviceContractVersion);
        }

        public event EventHandler? AgreementStatusChanged;

        private void RaiseAgreementStatusChanged()
        {
            // Copying the delegate to a local means an unsubscription between the null check and
            // the call cannot leave a null to invoke.
            var eventHandler = AgreementStatusChanged;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        protected override void OnDisposing(bool isDisposing)
        {
            try
            {
                if (isDisposing)
                {
                    // Subscribers and the version set are dropped on dispose; base.OnDisposing
                    // still runs in finally if this throws.
                    AgreementStatusChanged = null;
                    _commsContractVersionsSupportedByDevice.Clear();
                }
            }
            finally
            {
                base.OnDisposing(isDisposing);
            }
        }
        #endregion Internals
    }
}
