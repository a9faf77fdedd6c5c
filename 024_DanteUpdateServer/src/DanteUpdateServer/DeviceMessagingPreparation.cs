/*
 * Builds or removes a device's messaging objects as devices appear on or leave the network. The
 * constructor subscribes to the shared NetworkActivityHandler's DeviceAdded and DeviceRemoved
 * events. For an added device, the SerialUpdateManager's messaging gateway builds an online
 * device, which is then composed with a protect-mode component and a serial-data-stream component
 * and flagged from the browser's network status. For a removed device, its connection is closed
 * and it is then dropped from the gateway. The ConMon client is handed in later through
 * SetConMonClient, and a device added before that makes ConfigureDeviceForMessaging throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo.Device;
using PRIRORA.DanteUpdateServer;
using PRIRORA.SerialUpdate;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Version = PRIRORA.WelveZo.Version;

namespace DanteUpdateServer
{
    [Export(typeof(IRequiresConMonClient))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DeviceMessagingPreparation : IRequiresConMonClient
    {
        /// <summary>
        /// MEF creates the single shared instance through this constructor, so both subscriptions
        /// belong to that one instance.
        /// </summary>
        [ImportingConstructor]
        private DeviceMessagingPreparation()
        {
            Singleton<NetworkActivityHandler>.Instance.DeviceAdded += HandleDeviceAdded;
            Singleton<NetworkActivityHandler>.Instance.DeviceRemoved += HandleDeviceRemoved;
        }



        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource(
            "IxsaRioMessagingPreparation");



        /// <summary>
        /// Stays null until SetConMonClient has been called; ConfigureDeviceForMessaging reads it
        /// once per device.
        /// </summary>
        private Client conMonClient;
        void IRequiresConMonClient.SetConMonClient(Client client)
        {
            conMonClient = client;
        }



        private void ConfigureDeviceForMessaging(Device browsingDevice)
        {
            PriroraAssert.Assert(browsingDevice != null, "browsingDevice != null");

            Tracer.TraceEvent(TraceEventType.Information,
                0,
                "ConfigureDeviceForMessaging({0}).",
                browsingDevice);

            // The field is read into a local once, so the null check and the later use see the
            // same client even if SetConMonClient runs in between.
            Client client = conMonClient;
            if (client == null)
            {
                throw new InvalidOperationException("No ConMon Client has been set.");
            }

            // A device without a readable ID is traced as an error and skipped, not thrown on.
            DeviceId deviceId = browsingDevice.SafelyGetDeviceId();
            if (deviceId == null)
            {
                Tracer.TraceEvent(TraceEventType.Error,
                    0,
                    "ConfigureDeviceForMessaging({0}) failed to obtain valid ID from device.",
                    browsingDevice);
                return;
            }

            // The construction arguments are disposed when this block ends, after the gateway has
            // built the device from them.
            using (DeviceConstructionArguments arguments = new DeviceConstructionArguments(
                browsingDevice.Name,
                client,
                GetSupportedDeviceContractVersions(browsingDevice),
                this))
            {
                IxsaRio priroraDevice = SerialUpdateManager.Instance.MessagingGateway.BuildOnlineDevice(
                    deviceId,
                    arguments);
                if (priroraDevice == null)
                {
                    Tracer.TraceEvent(TraceEventType.Error,
                        0,
                        "ConfigureDeviceForMessaging({0}) failed to configure remote device.",
                        browsingDevice);
                    return;
                }

                // A device the gateway returns already composed is left as it is, so its
                // components are not added twice and its online flags are not reset.
                if (priroraDevice.ComponentLookup.IsComposed)
                {
                    return;
                }

                // Each component is keyed by its own Id; ToDictionary throws if two components
                // share an Id.
                priroraDevice.Compose(CreateComponents().ToDictionary(c => c.Id, c => c));

                DeviceNetworkStatus deviceNetworkStatus = DanteAPI.Browser.GetDeviceNetworkStatus(browsingDevice);
                // Available sets only IsOnline, Ambiguous sets only IsOnlineAmbiguous, and any
                // other status leaves both false.
                priroraDevice.IsOnline = (deviceNetworkStatus == DeviceNetworkStatus.Available);
                priroraDevice.IsOnlineAmbiguous = (deviceNetworkStatus == DeviceNetworkStatus.Ambiguous);
            }
        }

        private static IEnumerable<IxsaRioComponent> CreateComponents()
        {
            yield return new ProtectModeComponent();
            yield return new SerialDataStreamComponent();
        }

        /// <summary>
        /// Takes the versions from the first registered DanteProgrammableDeviceHandler that handles
        /// the device; with no match it traces a warning and returns an empty set.
        /// </summary>
        private HashSet<Version> GetSupportedDeviceContractVersions(Device browsingDevice)
        {
            PriroraAssert.Assert(browsingDevice != null, "browsingDevice != null");

            DanteProgrammableDeviceHandler deviceHandler =
                ProgrammableDeviceHandlerRegistry.Instance.All.OfType<DanteProgrammableDeviceHandler>().
                    FirstOrDefault(h => h.HandlesDevice(browsingDevice));

            if (deviceHandler == null)
            {
                Tracer.TraceEvent(TraceEventType.Warning,
                    0,
                    "No handler available for {0}; supported device contracts can not be set.",
                    browsingDevice);
                return new HashSet<Version>();
            }

            return new HashSet<Version>(deviceHandler.SupportedDeviceContractVersions);
        }

        private void DeconfigureDeviceForMessaging(Device browsingDevice)
        {
            PriroraAssert.Assert(browsingDevice != null, "browsingDevice != null");

            DeviceId deviceId = browsingDevice.SafelyGetDeviceId();
            if (deviceId == null)
            {
                Tracer.TraceEvent(TraceEventType.Error,
                    0,
                    "DeconfigureDeviceForMessaging({0}) failed to obtain valid ID from device.",
                    browsingDevice);
                return;
            }

            // The connection is closed first, and only then is the device removed from the gateway
            // by its ID.
            SerialUpdateManager.Instance.CloseConnectionToDevice(browsingDevice);
            SerialUpdateManager.Instance.MessagingGateway.RemoveDevice(deviceId);
        }

        private void HandleDeviceAdded(object sender, BrowsedDeviceEventArgs e)
            => ConfigureDeviceForMessaging(e.Device);
        private void HandleDeviceRemoved(object sender, BrowsedDeviceEventArgs e) => DeconfigureDeviceForMessaging(e.Device);
    }
}
