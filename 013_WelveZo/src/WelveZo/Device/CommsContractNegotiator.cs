namespace WelveZo.Device
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.UtilsLib;
    using Version = PRIRORA.WelveZo.Version;
    
    /// <summary>
    /// Manages support of an PRIRORA ConMon vendor contract for a given device.  Once agreed, allows retrieval of the Contract.
    /// </summary>
    internal sealed class CommsContractNegotiator : DeviceHelper, INegotiatesCommsContract, IProvidesCommsContract
    {
        #region Fields

        /// <summary>
        /// The provisional <see cref="CommsContract"/> proposed for the Dante device.
        /// </summary>
        private PRIRORA.WelveZo.Implementation.CommsContract provisionalContract;

        /// <summary>
        /// The <see cref="CommsContract"/> reported by the Dante device.
        /// </summary>
        private PRIRORA.WelveZo.Implementation.CommsContract receivedContract;

        /// <summary>
        /// This changes only through the AgreementStatus setter, so every change raises
        /// AgreementStatusChanged.
        /// </summary>
        private PRIRORA.WelveZo.Device.AgreementStatus agreementStatus;

        /// <summary>
        /// This is a private copy, so later changes to the caller's set have no effect. An empty
        /// set means only the default version is accepted.
        /// </summary>
        private readonly HashSet<Version> supportedDeviceContractVersions;

        private EventHandler agreementStatusChanged;

        /// <summary>
        /// Default comms contract version used by Dante devices that don't specify one in basedata.
        /// </summary>
        private static readonly Version defaultDeviceContractVersion = Version.None;
        
        /// <summary>
        /// The comms contract default in use by Dante devices that don't specify one in basedata.
        /// </summary>
        private static readonly CommsContract defaultContract = CommsContract.BuildWithLowestSupportedProtocolVersion(defaultDeviceContractVersion);

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommsContractNegotiator"/> class.
        /// </summary>
        /// <param name="supportedDeviceContractVersions">
        /// The supported Dante software versions specificed by the Dante device.
        /// </param>
        public CommsContractNegotiator(HashSet<Version> supportedDeviceContractVersions)
        {
            // Make a copy locally, ready to be locked if necessary
            this.supportedDeviceContractVersions = new HashSet<Version>(supportedDeviceContractVersions);

            // The first proposal uses the lowest supported version. It falls back to the shared
            // default contract when no versions were given.
            this.ProvisionalContract = this.DefaultContract;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the proposed <see cref="CommsContract"/> for comms session with the Dante device, subject to agreement, or
        /// <c>null</c> if no contract has been proposed as yet.
        /// </summary>
        public CommsContract ProvisionalContract
        {
            get
            {
                return provisionalContract;
            }

            private set
            {
                // Store this value before tracing the update.
                provisionalContract = value;

                // The trace reads the property back after storing it, so it shows the new value,
                // or "none" for null.
                this.Trace(TraceEventType.Verbose, "Changed to provisional contract {0}.", this.ProvisionalContract ?? (object)"none");
            }
        }

        /// <summary>
        /// Gets the <see cref="CommsContract"/> reported by the Dante device, or <c>null</c> if no response received as yet.
        /// </summary>
        public CommsContract ReceivedContract
        {
            get
            {
                return receivedContract;
            }

            private set
            {
                if (value.Equals(receivedContract))
                {
                    return;
                }

                receivedContract = value;
            }
        }

        /// <summary>
        /// Gets the contract on which a Dante device holding this state is currently communicating.
        /// </summary>
        CommsContract IProvidesCommsContract.Contract
        {
            get
            {
                // Pending gives the provisional contract, Agreed the received one, and Failed
                // null, so callers must handle null. Any other value throws.
                switch (this.AgreementStatus)
                {
                    case AgreementStatus.Pending:
                        return this.ProvisionalContract;
                    case AgreementStatus.Agreed:
                        return this.ReceivedContract;
                    case AgreementStatus.Failed:
                        return null;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Gets the default contract to use when the other Dante device doesn't respond in the expected manner to an PRIRORA ConMon vendor request.
        /// </summary>
        public CommsContract DefaultContract
        {
            get
            {
                // An empty set yields one shared contract built from Version.None, not a new one
                // per call.
                if (supportedDeviceContractVersions.Count == 0)
                {
                    return defaultContract;
                }
                
                // Count is above zero here, so First cannot throw. OrderBy uses the default
                // ordering of Version.
                return CommsContract.BuildWithLowestSupportedProtocolVersion(supportedDeviceContractVersions.OrderBy(version => version).First());
            }
        }

        /// <summary>
        /// Gets the agreement status.
        /// </summary>
        public AgreementStatus AgreementStatus
        {
            get
            {
                return agreementStatus;
            }

            private set
            {
                // A repeated value raises no event, so listeners such as Abort run once per real
                // change.
                if (agreementStatus == value)
                {
                    // No change, so Issue no notification
                    return;
                }

                agreementStatus = value;

                this.OnAgreementStatusChanged();
            }
        }

        /// <summary>
        /// Issues a debug trace according to the current status setting, and raises <see cref="AgreementStatusChanged"/>.
        /// </summary>
        private void OnAgreementStatusChanged()
        {
            switch (this.AgreementStatus)
            {
                case AgreementStatus.Agreed:
                    {
                        this.Trace(TraceEventType.Verbose, "Agreed PRIRORA ConMon Protocol contract with Dante device \"{0}\" ({1}).", this.DeviceName, this.ReceivedContract);
                        // Every status, Pending included, raises the event. Only the trace differs
                        // between them.
                        this.RaiseAgreementStatusChanged();
                        break;
                    }

                case AgreementStatus.Failed:
                    {
                        this.Trace(
                            TraceEventType.Warning, "Failed to agree PRIRORA ConMon Protocol contract with Dante device \"{0}\"; received {1}, support {2}, provisional contract was {3}.", this.DeviceName, this.ReceivedContract ?? (object)"none", this.supportedDeviceContractVersions.Count > 0 ? this.supportedDeviceContractVersions.AsString(false, false, ",") : "(none specified)", this.ProvisionalContract ?? (object)"none");
                        this.RaiseAgreementStatusChanged();
                        break;
                    }

                case AgreementStatus.Pending:
                    {
                        // Nothing to log.
                        this.RaiseAgreementStatusChanged();
                        break;
                    }

                default:
                    {
                        throw new ArgumentOutOfRangeException();
                    }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets a list of the protocol contract versions this Dante device supports holding this state.
        /// </summary>
        /// <returns>
        /// The Dante software versions.
        /// </returns>
        public HashSet<Version> SupportedDeviceContractVersions
        {
            get
            {
                // Each read returns a new copy, so callers cannot alter the versions used for
                // acceptance.
                return new HashSet<Version>(supportedDeviceContractVersions);
            }
        }

        /// <summary>
        /// Un-agrees a proposed contract pending agreement, and records that agreement failed.
        /// This method issues a debug trace if <see cref="AgreementStatus"/> changed.
        /// </summary>
        /// <returns>
        /// True if agreement status changed, else false.
        /// </returns>
        public bool CancelAgreement()
        {
            // Failed is final: nothing shown sets the status back once it is Failed.
            if (this.AgreementStatus == AgreementStatus.Failed)
            {
                // No change, so Issue no notification
                return false;
            }

            // The status is set before the provisional contract is cleared. Handlers of
            // AgreementStatusChanged therefore still see the old ProvisionalContract.
            this.AgreementStatus = AgreementStatus.Failed;
            this.ProvisionalContract = null;

            return true;
        }
        
        /// <summary>
        /// Determines agreement of the PRIRORA ConMon vendor contract at metadevice level.
        /// </summary>
        /// <param name="contract">
        /// The contract that the Dante device claims to have selected for its PRIRORA ConMon vendor comms session.
        /// </param>
        /// <returns>
        /// <c>True</c> if current agreement status is <see cref="AgreementStatus.Agreed"/>, else <c>false</c>.
        /// </returns>
        public bool AgreeContract(CommsContract contract)
        {
            if (this.AgreementStatus == AgreementStatus.Failed)
            {
                // No change, so Issue no notification
                return false;
            }

            // The first report decides agreement, and every later report is only compared against
            // it.
            if (this.ReceivedContract == null)
            {
                return this.AcceptReceivedContract(contract);
            }
            
            // A different later contract fails the agreement. A repeat of the same contract is not
            // re-evaluated.
            if (!contract.Equals(this.ReceivedContract))
            {
                this.Trace(TraceEventType.Error, "Reported different contracts ({0} then {1}); cancelling existing agreement.", this.ReceivedContract, contract);
                this.CancelAgreement();
            }

            // A repeat of an accepted contract returns true. A repeat of a rejected one already
            // returned false above.
            return this.AgreementStatus == AgreementStatus.Agreed;
        }

        /// <summary>
        /// Determines whether the supplied comms contract is acceptable to the current host for the Dante device represented by this state, and
        /// sets agreement status.
        /// </summary>
        /// <param name="contract">
        /// The contract reportedly selected by the Dante device.
        /// </param>
        /// <returns>
        /// <c>true</c> if agreed, else false.
        /// </returns>
        private bool AcceptReceivedContract(CommsContract contract)
        {
            // ignore existing ReceivedContract because deviceContractNegotiation logic ensures that once a valid contract has been received, only that contract can be heard
            this.ReceivedContract = contract;
            return this.DetermineAgreement();
        }

        /// <summary>
        /// Determines whether the received comms contract represents a valid communications agreement and sets all following state.
        /// </summary>
        /// <returns>
        /// <c>true</c> if successful, else false.
        /// </returns>
        private bool DetermineAgreement()
        {
            try
            {
                // The outcome is recorded as Agreed or Failed, so the status never stays Pending
                // after a first report.
                if (this.IsAcceptable(this.ReceivedContract))
                {
                    this.AgreementStatus = AgreementStatus.Agreed;
                    return true;
                }

                this.AgreementStatus = AgreementStatus.Failed;
                return false;
            }
            finally
            {
                // The ReceivedContract is kept, so that no further responses outside of expectation can be accepted; only the provisional contract is dropped.
                this.ProvisionalContract = null;
            }
        }

        /// <summary>
        /// Determines whether the supplied comms contract is acceptable to the current host for the framework device.
        /// </summary>
        /// <param name="contract">
        /// The contract reportedly selected by the Dante device.
        /// </param>
        /// <returns>
        /// <c>true</c> if agreed, else false.
        /// </returns>
        private bool IsAcceptable(CommsContract contract)
        {
            Version deviceContractVersion;
            var highestSupportedVersion = ProtocolVersioning.HighestSupportedVersion;
            // A device protocol version above the highest this host supports is rejected. Equal or
            // lower versions pass.
            if (highestSupportedVersion.CompareTo(contract.ProtocolVersion) < 0)
            {
                return false;
            }

            deviceContractVersion = contract.DeviceContractVersion;
            // With no versions specified, only Version.None is accepted. Otherwise the device's
            // version must be in the supported set.
            return this.supportedDeviceContractVersions.Count == 0 ? deviceContractVersion.Equals(defaultDeviceContractVersion) : this.supportedDeviceContractVersions.Contains(deviceContractVersion);
        }
        
        /// <summary>
        ///     Agreement status has changed.
        /// </summary>
        public event EventHandler AgreementStatusChanged
        {
            add
            {
                // This uses the same lock-free compare-and-retry pattern as the add, so concurrent
                // subscribers are not lost.
                var current = this.agreementStatusChanged;
                while (true)
                {
                    var expected = current;
                    var combined = Delegate.Combine(current, value);
                    current = Interlocked.CompareExchange(ref this.agreementStatusChanged, (EventHandler)combined, expected);

                    if (ReferenceEquals(current, expected))
                    {
                        // End the "while" loop.
                        break;
                    }
                }
            }
            remove
            {
                var current = this.agreementStatusChanged;
                while (true)
                {
                    var expected = current;
                    var remaining = Delegate.Remove(current, value);
                    current = Interlocked.CompareExchange(ref this.agreementStatusChanged, (EventHandler)remaining, expected);

                    if (ReferenceEquals(current, expected))
                    {
                        // End the `while` loop.
                        break;
                    }
                }
            }
        }

        private void RaiseAgreementStatusChanged()
        {
            // The local copy guards against a concurrent unsubscribe between the null check and
            // the call.
            var handler = agreementStatusChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    agreementStatusChanged = null;
                    // After clearing, DefaultContract returns the default contract and IsAcceptable
                    // accepts only Version.None.
                    supportedDeviceContractVersions.Clear();
                }
            }
            finally
            {
                // The base cleanup runs even if the cleanup above throws.
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
