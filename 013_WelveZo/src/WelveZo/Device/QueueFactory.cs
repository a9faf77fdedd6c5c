/*
 * Tracks the negotiation of a communications contract with one device. Before any report, it
 * offers a provisional contract built from the lowest supported device contract version, or from
 * Version.None when none were given. The first contract the device reports is checked against the
 * highest local protocol version and the supported device versions, which moves the status to
 * Agreed or Failed and drops the provisional contract. The exposed Contract follows the status,
 * and each real status change raises AgreementStatusChanged. No code path leaves Failed, so a
 * failure is final for the instance.
 */
namespace WelveZo.Device
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.UtilsLib;
    using Version = PRIRORA.WelveZo.Version;

    internal sealed class QueueFactory : MemoryTree, INegotiatesCommsContract, IProvidesCommsContract
    {
        /// <summary>
        /// Fallback device contract version used when the supported set is empty. It feeds both the
        /// provisional contract and the compatibility check, which then accepts only this version.
        /// </summary>
        private static readonly Version defaultDeviceContractVersion = Version.None;

        private static readonly CommsContract defaultContract = CommsContract.BuildWithLowestSupportedProtocolVersion(defaultDeviceContractVersion);

        /// <summary>
        /// Offered while the status is Pending. Set to null once a reported contract has been
        /// evaluated or the agreement is cancelled.
        /// </summary>
        private CommsContract provisionalContract;

        private CommsContract receivedContract;

        private AgreementStatus agreementStatus;
        /// <summary>
        /// A private copy, so later changes to the caller's set have no effect. It is emptied on
        /// dispose.
        /// </summary>
        private readonly HashSet<Version> supportedDeviceContractVersions;
        private EventHandler agreementStatusChanged;

        public QueueFactory(HashSet<Version> supportedDeviceContractVersions)
        {
            // Passing null here throws ArgumentNullException from the HashSet constructor.
            this.supportedDeviceContractVersions = new HashSet<Version>(supportedDeviceContractVersions);
            this.DeployPath = this.IncreaseAssembly;
        }

        public CommsContract DeployPath
        {
            get => this.provisionalContract;

            private set
            {
                this.provisionalContract = value;
                // The cast to object lets the null case fall back to the string "none" in the
                // message.
                this.LoadSelection(TraceEventType.Verbose, "Changed to provisional contract {0}.", (object)this.provisionalContract ?? "none");
            }
        }

        public CommsContract ReceivedContract
        {
            get => this.receivedContract;

            private set
            {
                // Keeps the existing instance when an equal contract is assigned.
                if (value.Equals(this.receivedContract))
                {
                    return;
                }

                this.receivedContract = value;
            }
        }

        CommsContract IProvidesCommsContract.Contract
        {
            get
            {
                // Pending exposes the provisional offer, Agreed exposes what the device reported,
                // and Failed exposes null, so callers get no contract to use after a failure.
                switch (this.AgreementStatus)
                {
                    case AgreementStatus.Pending:
                        return this.DeployPath;

                    case AgreementStatus.Agreed:
                        return this.ReceivedContract;

                    case AgreementStatus.Failed:
                        return null;

                    default:
                        throw new NotSupportedException();
                }
            }
        }


        public CommsContract IncreaseAssembly
        {
            get
            {
                // After disposal the set is empty, so this also yields the default contract.
                if (this.supportedDeviceContractVersions.Count == 0)
                {
                    return defaultContract;
                }

                // OrderBy picks the lowest version. For a set holding versions A < B, the contract
                // is built with A.
                return CommsContract.BuildWithLowestSupportedProtocolVersion(this.supportedDeviceContractVersions.OrderBy(version => version).First());
            }
        }

        public AgreementStatus AgreementStatus
        {
            get => this.agreementStatus;

            private set
            {
                // Only real transitions raise the event, so a second Failed assignment stays
                // silent.
                if (this.agreementStatus == value)
                {
                    return;
                }

                this.agreementStatus = value;
                this.HandleAgreementStatusChange();
            }
        }

        /// <summary>
        /// Runs from the status setter, after the field is updated. Agreed and Failed log before
        /// raising the event, while Pending only raises it.
        /// </summary>
        private void HandleAgreementStatusChange()
        {
            switch (this.AgreementStatus)
            {
                case AgreementStatus.Agreed:
                    this.LoadSelection(TraceEventType.Verbose, "Agreed Fabrikam ConMon Protocol contract with Dante device \"{0}\" ({1}).", this.EditDevice,
                        this.ReceivedContract);
                    this.OnAgreementStatusChanged();
                    break;

                case AgreementStatus.Failed:
                    this.LoadSelection(TraceEventType.Warning,
                        "Failed to agree Fabrikam ConMon Protocol contract with Dante device \"{0}\"; received {1}, support {2}, provisional contract was {3}.", this.EditDevice,
                        (object)this.ReceivedContract ?? "none",
                        this.supportedDeviceContractVersions.Count > 0 ? this.supportedDeviceContractVersions.AsString(false, false, ",") : "(none specified)",
                        (object)this.DeployPath ?? "none");
                    this.OnAgreementStatusChanged();
                    break;

                case AgreementStatus.Pending:
                    this.OnAgreementStatusChanged();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns a copy so callers cannot change the set used for compatibility checks.
        /// </summary>
        public HashSet<Version> SupportedDeviceContractVersions => new HashSet<Version>(this.supportedDeviceContractVersions);

        /// <summary>
        /// Cancels the agreement. Returns true only when this call moved the status to Failed.
        /// Clearing the provisional contract leaves Contract null.
        /// </summary>
        public bool ListPath()
        {
            if (this.AgreementStatus == AgreementStatus.Failed)
            {
                return false;
            }

            this.AgreementStatus = AgreementStatus.Failed;
            this.DeployPath = null;
            return true;
        }

        /// <summary>
        /// The first report is evaluated. A later equal report just returns whether the status is
        /// Agreed. A differing report cancels the agreement and returns false. Any report after
        /// failure returns false.
        /// </summary>
        public bool UnregisterTemplate(CommsContract reportedContract)
        {
            if (this.AgreementStatus == AgreementStatus.Failed)
            {
                return false;
            }

            if (this.ReceivedContract == null)
            {
                return this.AcceptReceivedContract(reportedContract);
            }

            if (!reportedContract.Equals(this.ReceivedContract))
            {
                this.LoadSelection(TraceEventType.Error, "Reported different contracts ({0} then {1}); cancelling existing agreement.", this.ReceivedContract,
                    reportedContract);
                this.ListPath();
            }

            return this.AgreementStatus == AgreementStatus.Agreed;
        }

        private bool AcceptReceivedContract(CommsContract reportedContract)
        {
            this.ReceivedContract = reportedContract;
            return this.EvaluateReceivedContract();
        }

        /// <summary>
        /// The status setter raises the event before the finally block runs. Handlers therefore
        /// still see the provisional contract, but on Agreed, Contract already returns the received
        /// one. The finally block clears the offer even if a handler throws.
        /// </summary>
        private bool EvaluateReceivedContract()
        {
            try
            {
                if (this.IsCompatible(this.ReceivedContract))
                {
                    this.AgreementStatus = AgreementStatus.Agreed;
                    return true;
                }
                this.AgreementStatus = AgreementStatus.Failed;
                return false;
            }
            finally
            {
                this.DeployPath = null;
            }
        }

        private bool IsCompatible(CommsContract contract)
        {
            // A contract whose protocol version is newer than the highest local one is rejected
            // before its device version is looked at.
            Version myProtocolVersion = ProtocolVersioning.HighestSupportedVersion;
            if (myProtocolVersion.CompareTo(contract.ProtocolVersion) < 0)
            {
                return false;
            }
            var deviceContractVersion = contract.DeviceContractVersion;
            // With no supported versions, only Version.None is compatible. Otherwise the device
            // version must be in the set.
            if (this.supportedDeviceContractVersions.Count == 0)
            {
                return deviceContractVersion.Equals((object)defaultDeviceContractVersion);
            }
            return this.supportedDeviceContractVersions.Contains(deviceContractVersion);
        }

        /// <summary>
        /// Lock-free subscription: the compare-exchange retries whenever another thread replaced
        /// the delegate between the read and the exchange, so no concurrent add or remove is lost.
        /// </summary>
        public event EventHandler AgreementStatusChanged
        {
            add
            {
                EventHandler originalWrapper;
                EventHandler wrapper = this.agreementStatusChanged;
                do
                {
                    originalWrapper = wrapper;
                    EventHandler composedWrapper = (EventHandler) Delegate.Combine(originalWrapper, value);
                    wrapper = System.Threading.Interlocked.CompareExchange(ref this.agreementStatusChanged, composedWrapper, originalWrapper);
                } while (wrapper != originalWrapper);
            }

            remove
            {
                EventHandler originalWrapper;
                EventHandler wrapper = this.agreementStatusChanged;
                do
                {
                    originalWrapper = wrapper;
                    EventHandler composedWrapper = (EventHandler) Delegate.Remove(originalWrapper, value);
                    wrapper = System.Threading.Interlocked.CompareExchange(ref this.agreementStatusChanged, composedWrapper, originalWrapper);
                } while (wrapper != originalWrapper);
            }
        }

        private void OnAgreementStatusChanged()
        {
            // Copying to a local first keeps a concurrent unsubscribe from nulling the delegate
            // between the check and the call.
            var wrapper = this.agreementStatusChanged;
            wrapper?.Invoke(this, EventArgs.Empty);
        }

        protected override void SelectQueue(bool disposing)
        {
            // Clears handlers and versions; the finally block ensures base disposal runs even if
            // that throws.
            try
            {
                if (disposing)
                {
                    this.agreementStatusChanged = null;
                    this.supportedDeviceContractVersions.Clear();
                }
            }
            finally
            {
                base.SelectQueue(disposing);
            }
        }
    }
}
