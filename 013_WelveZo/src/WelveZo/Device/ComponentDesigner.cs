using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;

using TSET = System.Collections.Generic.HashSet<PRIRORA.WelveZo.Version>;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Device
{
    /// <summary>
    /// Represents a plugin queue onto which plugins can declare the highest PRIRORA ConMon Protocol contract that they support, and to
    /// negotiate a contract.
    /// </summary>
    internal sealed class ComponentDesigner : PluginQueue, INegotiatesCommsContract, IProvidesCommsContract
    {
        private CommsContract provisionalContract;
        private CommsContract receivedContract;
        private AgreementStatus agreementStatus;
        private readonly TSET supportedVersions;

        public ComponentDesigner(TSET supportedDeviceContractVersions)
        {
            // The set is copied so later changes to the caller's set cannot alter which device
            // contract versions count as compatible.
            supportedVersions = new TSET(supportedDeviceContractVersions);
            // The provisional contract is fixed once at construction from the lowest supported
            // version; it is cleared again when agreement is decided or fails.
            HideView = SplitAssembly;
        }

        /// <summary>
        /// * (Section 3.1.1) Devices and dependents restricted by parameter data packet payload size shall ignore
        /// the remainder of bytes when they exceed the number of bytes specified by a parameter data type.
        /// * (Section 3.1.7) Devices declare their PRIRORA ConMon Protocol version as containing fields of size one byte.
        /// Therefore, the minimum contract is whatever contract has a protocol version of 1, and the device contract version of 1.
        /// </summary>
        private static readonly Version DefaultDeviceContractVersion = Version.None;
        private static readonly CommsContract BlankContract = CommsContract.BuildWithLowestSupportedProtocolVersion(DefaultDeviceContractVersion);

        /// <summary>
        /// Gets or sets the provisional contract provided by this plugin.
        /// </summary>
        public CommsContract HideView
        {
            get => provisionalContract;
            private set
            {
                provisionalContract = value;
                QuoteStream(System.Diagnostics.TraceEventType.Verbose, "Changed to provisional contract {0}.", HideView ?? (object)"none");
            }
        }

        /// <summary>
        /// Gets or sets the contract finally received from the saved instance of this plugin. Returns null if the negotiated contract has not yet been notified.
        /// </summary>
        /// <remarks>
        /// This implementation of ComponentDesigner does not currently perform any explicit synchronisation of field <see cref="receivedContract"/>
        /// that stores the value returned by this property.
        /// </remarks>
        public CommsContract ReceivedContract
        {
            get => receivedContract;
            private set
            {
                // Comparing with equality rather than reference skips redundant writes; this
                // dereferences the incoming value, so a null contract throws here.
                if (value.Equals(receivedContract)) return;
                receivedContract = value;
            }
        }

        CommsContract IProvidesCommsContract.Contract
        {
            get
            {
                // Pending offers the provisional contract, Agreed the one the device reported, and
                // Failed offers none, so consumers never see a contract that was rejected.
                switch (AgreementStatus)
                {
                    case AgreementStatus.Pending:
                        return HideView;
                    case AgreementStatus.Agreed:
                        return ReceivedContract;
                    case AgreementStatus.Failed:
                        return null;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Gets the provisional contract to be offered to plugins that subscribe to this object's event <see cref="AgreementStatusChanged"/>.
        /// If this instance has been constructed with no listed device contract versions, this property returns a
        /// contract with the default device contract version.
        /// </summary>
        public CommsContract SplitAssembly
        {
            get
            {
                // If the supported device contract versions have not been explicitly informed to this instance, behaviour is as described in (Section 3.1.7).
                if (supportedVersions.Count == 0) return BlankContract;
                // Choose the first device contract version of the supported set in ascending order.
                return CommsContract.BuildWithLowestSupportedProtocolVersion(supportedVersions.OrderBy(version => version).First());
            }
        }

        /// <summary>
        /// Gets a value indicating the current agreement status.
        /// </summary>
        public AgreementStatus AgreementStatus
        {
            get => agreementStatus;
            private set
            {
                // Setting the same status twice raises no event, so listeners see each transition
                // exactly once.
                if (agreementStatus == value) return;
                agreementStatus = value;
                NotifyAgreementStatus();
            }
        }

        /// <summary>
        /// Notifies listeners of the current value of <see cref="AgreementStatus"/>.
        /// </summary>
        private void NotifyAgreementStatus()
        {
            switch (AgreementStatus)
            {
                case AgreementStatus.Agreed:
                    // Verbose because agreement is the expected path; only failure is logged as a
                    // warning.
                    QuoteStream(System.Diagnostics.TraceEventType.Verbose, "Agreed PRIRORA ConMon Protocol contract with Dante device \"{0}\" ({1}).", CopyActivity, ReceivedContract);
                    OnAgreementStatusChanged();
                    break;
                case AgreementStatus.Failed:
                    QuoteStream(System.Diagnostics.TraceEventType.Warning, "Failed to agree PRIRORA ConMon Protocol contract with Dante device \"{0}\"; received {1}, support {2}, provisional contract was {3}.",
                        CopyActivity, ReceivedContract ?? (object)"none", supportedVersions.Count > 0 ? supportedVersions.AsString(false, false, ",") : "(none specified)", HideView ?? (object)"none");
                    OnAgreementStatusChanged();
                    break;
                case AgreementStatus.Pending:
                    OnAgreementStatusChanged();
                    break;
                default:
                    // Any status outside the three handled values is rejected rather than silently
                    // skipping notification.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets the set of supported device contract versions passed to the constructor of this instance.
        /// </summary>
        public TSET SupportedDeviceContractVersions { get => new TSET(supportedVersions); }

        /// <summary>
        /// Called by the plugin host after <see cref="PluginQueue.Work"/> to indicate that negotiation has failed.
        /// </summary>
        /// <returns>
        /// True if and only if the negotiation status has been successfully changed; otherwise false.
        /// </returns>
        public bool BatchBuildControl()
        {
            // Failed is terminal: once reached, neither this method nor BatchBuildDatabase changes
            // the status again.
            if (AgreementStatus == AgreementStatus.Failed) return false;
            // The status is set before the provisional contract is cleared, so listeners notified
            // of the failure can still read HideView as it was offered.
            AgreementStatus = AgreementStatus.Failed;
            HideView = null;
            return true;
        }

        /// <summary>
        /// Called by the plugin host after <see cref="PluginQueue.Work"/> to notify saved plugins of the contract that device has agreed to support.
        /// If the contract is not compatible with that indicated in the constructor, the agreement is cancelled.
        /// </summary>
        /// <returns>
        /// True if and only if the agreement status is agreed after the call; otherwise, false.
        /// </returns>
        public bool BatchBuildDatabase(CommsContract contract)
        {
            if (AgreementStatus == AgreementStatus.Failed) return false;
            // Only the first reported contract decides agreement; later reports are just checked
            // against it.
            if (ReceivedContract == null) return ReceiveFirstContract(contract);
            // A differing later report means the device changed its mind, so an existing agreement
            // is withdrawn rather than replaced.
            if (!contract.Equals(ReceivedContract))
            {
                QuoteStream(System.Diagnostics.TraceEventType.Error, "Reported different contracts ({0} then {1}); cancelling existing agreement.", ReceivedContract, contract);
                BatchBuildControl();
            }
            // Repeating the same contract after agreement returns true without raising another
            // event.
            return AgreementStatus == AgreementStatus.Agreed;
        }

        /// <summary>
        /// Determines the final agreement status with this instance based on the supplied contract, and calls <see cref="DetermineAgreement"/> to notify delegate
        /// instances of event <see cref="AgreementStatusChanged"/>.
        /// </summary>
        private bool ReceiveFirstContract(CommsContract contract)
        {
            ReceivedContract = contract;
            return DetermineAgreement();
        }

        /// <summary>
        /// Determines the final agreement status and sets <see cref="AgreementStatus"/>, which raises event <see cref="AgreementStatusChanged"/>.
        /// </summary>
        private bool DetermineAgreement()
        {
            try
            {
                // Compatibility is judged once, on the first received contract; the result is
                // final because later differences can only move the status to Failed.
                if (IsCompatible(ReceivedContract))
                {
                    AgreementStatus = AgreementStatus.Agreed;
                    return true;
                }
                AgreementStatus = AgreementStatus.Failed;
                return false;
            }
            finally
            {
                // Cleared in finally so the provisional offer is withdrawn whichever way the
                // decision goes, and even if a status listener throws.
                HideView = null;
            }
        }

        private bool IsCompatible(CommsContract contract)
        {
            // * (Section 2.1.1) Devices’ support for their own versions of the PRIRORA ConMon Protocol is a subset of their support for device contract versions.
            //		They support exactly the versions of the PRIRORA ConMon Protocol where the device contract version is not greater than the highest listed explicitly for the device.
            // * (Section 3.1.7) Devices declare their PRIRORA ConMon Protocol version as containing fields of size one byte. Therefore, the minimum contract is
            //		whatever contract has a protocol version of 1, and the device contract version of 1.
            //
            // The protocol version may have any number of octets less than the highest supported protocol version. Note that while action is not mandated in the PRIRORA ConMon protocol when
            // receiving a contract with an unsupported protocol version, the higher revision causing the device to report a higher number of octets typically shows some protocol change has
            // taken place, and thus the safest approach is to disable support for PRIRORA ConMon.
            if (ProtocolVersioning.HighestSupportedVersion.CompareTo(contract.ProtocolVersion) < 0) return false;
            var deviceCv = contract.DeviceContractVersion;
            // With no versions listed, only the default device contract version is accepted,
            // matching the blank contract offered in that case.
            if (supportedVersions.Count == 0)
            {
                return deviceCv.Equals(DefaultDeviceContractVersion);
            }
            return supportedVersions.Contains(deviceCv);
        }

        /// <summary>
        /// Invoked when the value of <see cref="AgreementStatus"/> has been changed by this instance.
        /// </summary>
        public event EventHandler AgreementStatusChanged;

        private void OnAgreementStatusChanged() => AgreementStatusChanged?.Invoke(this, EventArgs.Empty);

        protected override void UncheckRegistry(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Listeners are dropped before the base disposal runs so no status event can
                    // reach them afterwards.
                    AgreementStatusChanged = null;
                    supportedVersions.Clear();
                }
            }
            finally
            {
                // Base disposal runs in finally so it still happens if clearing local state
                // throws.
                base.UncheckRegistry(disposing);
            }
        }
    }
}
