/*
 * Negotiates which communications contract to use with a device and exposes it through
 * IProvidesCommsContract.Contract. It starts with a provisional contract built from the lowest
 * supported device contract version, or from Version.None when none are supported, and offers it
 * while the status is Pending. The first contract reported through NavigateDevice is checked
 * against the highest supported protocol version and the supported device versions, and the status
 * moves to Agreed or Failed. A later report that differs cancels the agreement. Every status
 * change raises AgreementStatusChanged, and no path leads out of Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Device
{
    internal sealed class TreeNodeDesigner : ImageContext, INegotiatesCommsContract, IProvidesCommsContract
    {
        private static readonly Version defaultDeviceContractVersion = Version.None;
        private CommsContract provisionalContract;
        private CommsContract receivedContract;
        private AgreementStatus agreementStatus;
        private readonly HashSet<Version> supportedDeviceContractVersions;
        private EventHandler agreementStatusChanged;
        /// <summary>
        /// Static initializers run in textual order, so defaultDeviceContractVersion is already set
        /// when this contract is built from it.
        /// </summary>
        private static readonly CommsContract defaultProvisionalContract = CommsContract.BuildWithLowestSupportedProtocolVersion(defaultDeviceContractVersion);

        public TreeNodeDesigner(HashSet<Version> supportedDeviceContractVersions)
        {
            // Copies the caller's set so later changes to it do not alter what this negotiator
            // accepts.
            this.supportedDeviceContractVersions = new HashSet<Version>(supportedDeviceContractVersions);
            // The provisional contract is what Contract returns while the status is Pending.
            ConnectPath = ViewActivator;
        }

        public CommsContract? ConnectPath
        {
            get => this.provisionalContract;
            private set
            {
                this.provisionalContract = value;
                this.ReplacePane(System.Diagnostics.TraceEventType.Verbose, "Changed to provisional contract {0}.", this.provisionalContract?.ToString() ?? "none");
            }
        }
        /// <summary>
        /// Stores the value only when it is not equal to the current received contract.
        /// </summary>
        public CommsContract? ReceivedContract { get => this.receivedContract; private set { if (value!.Equals(this.receivedContract)) { return; } this.receivedContract = value; } }

        CommsContract? IProvidesCommsContract.Contract
        {
            get
            {
                // Maps the status to the contract to use: the provisional one while Pending, the
                // device's once Agreed, and none after Failed.
                switch (this.AgreementStatus)
                {
                    case AgreementStatus.Pending: return this.ConnectPath;
                    case AgreementStatus.Agreed: return this.ReceivedContract;
                    case AgreementStatus.Failed: return null;
                    default: throw new NotSupportedException();
                }
            }
        }

        public CommsContract ViewActivator
        {
            get
            {
                if (this.supportedDeviceContractVersions.Count == 0) { return TreeNodeDesigner.defaultProvisionalContract; }
                // Sorts in ascending order and takes the first, so with supported versions v1 < v2
                // the provisional contract is built from v1.
                return CommsContract.BuildWithLowestSupportedProtocolVersion(this.supportedDeviceContractVersions.OrderBy(static version => version).First());
            }
        }

        /// <summary>
        /// The equality check limits OnAgreementStatusChanged, and so the event, to real
        /// transitions.
        /// </summary>
        public AgreementStatus AgreementStatus { get => this.agreementStatus; private set { if (this.agreementStatus == value) { return; } this.agreementStatus = value; this.OnAgreementStatusChanged(); } }

        private void OnAgreementStatusChanged()
        {
            switch (this.AgreementStatus)
            {
                case AgreementStatus.Agreed: this.ReplacePane(System.Diagnostics.TraceEventType.Verbose, "Agreed PRIRORA ConMon Protocol contract with Dante device \"{0}\" ({1}).", IncreaseDomain, this.ReceivedContract); RaiseAgreementStatusChanged(); break;
                // ConnectPath still holds the provisional contract here, because every caller sets
                // the status before clearing it.
                case AgreementStatus.Failed: this.ReplacePane(System.Diagnostics.TraceEventType.Warning, "Failed to agree PRIRORA ConMon Protocol contract with Dante device \"{0}\"; received {1}, support {2}, provisional contract was {3}.", IncreaseDomain, (object)this.ReceivedContract ?? "none", this.supportedDeviceContractVersions.Count > 0 ? EnumerableExtensions.AsString(this.supportedDeviceContractVersions, false, false) : "(none specified)", (object)ConnectPath ?? "none"); RaiseAgreementStatusChanged(); break;
                case AgreementStatus.Pending: RaiseAgreementStatusChanged(); break;
                default: throw new ArgumentOutOfRangeException();
            }
            
        }

        /// <summary>
        /// Returns a copy so callers cannot alter the internal set.
        /// </summary>
        public HashSet<Version> SupportedDeviceContractVersions { get => new HashSet<Version>(this.supportedDeviceContractVersions); }

        /// <summary>
        /// Returns false when the status is already Failed, so only the first call reports a
        /// change. The status is set before the provisional contract is cleared so the failure log
        /// can still show it.
        /// </summary>
        public bool ProcessProcess()
        {
            if (this.AgreementStatus == AgreementStatus.Failed) { return false; }
            this.AgreementStatus = AgreementStatus.Failed;
            this.ConnectPath = null;
            return true;
        }

        /// <summary>
        /// For example, a first report of a supported A gives Agreed and true, and a repeat of A
        /// returns true. A later B is logged and gives Failed and false, and any report after that
        /// returns false without checks.
        /// </summary>
        public bool NavigateDevice(CommsContract contract)
        {
            if (this.AgreementStatus == AgreementStatus.Failed) { return false; }
            if ((object)this.ReceivedContract == null) { return ReceiveContract(contract); }
            if (!contract.Equals(this.ReceivedContract))
            {
                ReplacePane(System.Diagnostics.TraceEventType.Error, "Reported different contracts ({0} then {1}); cancelling existing agreement.", ReceivedContract, contract);
                ProcessProcess();
            }
            return this.AgreementStatus == AgreementStatus.Agreed;
        }

        private bool ReceiveContract(CommsContract contract)
        {
            this.ReceivedContract = contract;

            return EvaluateReceivedContract();
        }

        private bool EvaluateReceivedContract()
        {
            try
            {
                // Setting the status raises the event before the finally block runs, so handlers
                // still see the provisional contract. The finally clears it on both outcomes.
                if (IsContractSupported(this.ReceivedContract!)) { this.AgreementStatus = AgreementStatus.Agreed; return true; }
                this.AgreementStatus = AgreementStatus.Failed;
                return false;
            }
            finally
            {
                this.ConnectPath = null;
            }
        }

        private bool IsContractSupported(CommsContract contract)
        {
            // Rejects a contract whose protocol version is above the highest supported one; an
            // equal or lower version passes this check.
            if (ProtocolVersioning.HighestSupportedVersion.CompareTo(contract.ProtocolVersion) < 0) { return false; }
            Version contractVersion = contract.DeviceContractVersion;
            // With no supported versions, only Version.None is accepted, which matches the default
            // provisional contract.
            if (this.supportedDeviceContractVersions.Count == 0) { return contractVersion.Equals(TreeNodeDesigner.defaultDeviceContractVersion); }
            return this.supportedDeviceContractVersions.Contains(contractVersion);
        }

        /// <summary>
        /// Each add or remove rebuilds the delegate from the value it read and retries the
        /// compare-and-swap if another thread changed the field in between.
        /// </summary>
        public event EventHandler? AgreementStatusChanged { add { EventHandler? initial; EventHandler? sub = this.agreementStatusChanged; do { initial = sub; EventHandler? added = initial + value; sub = System.Threading.Interlocked.CompareExchange(ref this.agreementStatusChanged, added, initial); } while ((object?)sub != initial); } remove { EventHandler? initial; EventHandler? sub = this.agreementStatusChanged; do { initial = sub; EventHandler? removed = initial - value; sub = System.Threading.Interlocked.CompareExchange(ref this.agreementStatusChanged, removed, initial); } while ((object?)sub != initial); } }

        private void RaiseAgreementStatusChanged()
        {
            // The null-conditional reads the field once, so a concurrent unsubscribe cannot make
            // it null between the check and the call.
            this.agreementStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Dispose

        protected override void DisposeTreeNode(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    this.agreementStatusChanged = null;
                    // Once the set is cleared, IsContractSupported accepts only Version.None and
                    // ViewActivator returns the default provisional contract.
                    this.supportedDeviceContractVersions.Clear();
                }
            }
            finally
            {
                base.DisposeTreeNode(disposing);
            }
        }

        #endregion
    }
}
