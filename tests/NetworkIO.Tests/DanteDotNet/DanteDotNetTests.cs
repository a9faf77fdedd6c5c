using DanteFacade;
using DanteFacade.ConMon;
using DanteFacade.Domains;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Routing;
using System.Threading;
using Xunit;

namespace NetworkIO.Tests.DanteDotNet
{
    [Collection("Console")]
    public class DanteDotNetTests
    {
        [Fact]
        public void TheDomainHandlerOnTheSharedRuntimeShowsItIsOutsideAManagedDomain()
        {
            var domainHandler = DanteAPI.DomainHandler;

            Assert.Same(domainHandler, DanteAPI.DomainHandler);
            Assert.Equal(DomainHandlerState.Disconnected, domainHandler.State);
            Assert.True(domainHandler.IsInUnmanagedDomain());
        }

        [Fact]
        public void TheBrowserDanteAPIStartsAndFindsAnEmptyNetwork()
        {
            // The process's browser stays started: the environment's tests browse through it.
            var browser = DanteAPI.Browser;

            Assert.Empty(browser.Devices);
            Assert.Equal(0u, browser.NumDevices);
        }

        [Fact]
        public void TheConMonClientConnectsToTheLocalServerWhichAnswersADeviceSubscriptionForADeviceNotOnTheNetworkAsNotFound()
        {
            var client = DanteAPI.ConMonClient;
            DanteAPI.DanteRuntime.Start();

            Assert.True(SpinWait.SpinUntil(() => client.State == ClientState.Connected, 10000));
            var request = new SubscriptionRequest(ChannelType.Status, "stagebox-1");
            Assert.True(client.DeviceChannelSubscriber.Subscribe(request));
            // Resubmitted on each failure until the last of its attempts is answered.
            Assert.True(SpinWait.SpinUntil(() => request.ResponseCount == 10 && request.Result == DanteFacade.Result.NotFound, 10000));
            Assert.Empty(client.DeviceChannelSubscriber.AllSubscriptions);
        }

        [Fact]
        public void AKeepaliveServerMonitorsADeviceOnceUntilStoppedWithNoStatusBeforeTheServerConfirms()
        {
            // The process's one ConMon client on the shared runtime (a second would take over its runtime work).
            var client = DanteAPI.ConMonClient;
            client.KeepaliveEnvironment = new KeepaliveEnvironment(new System.Diagnostics.TraceSource("Keepalive"), update => update());
            var server = client.KeepaliveServer;

            Assert.True(server.StartMonitoringDevice("stagebox-1"));
            Assert.False(server.StartMonitoringDevice("stagebox-1"));
            Assert.Equal(new[] { "stagebox-1" }, server.DeviceNames);
            Assert.Null(server.GetDeviceNetworkStatus("stagebox-1"));
            Assert.True(server.StopMonitoringDevice("stagebox-1"));
            Assert.False(server.IsMonitoringDevice("stagebox-1"));
        }

        [Fact]
        public void ARemoteRoutingDeviceThatIsNotOpenRefusesSampleRateAndClockChangesAsUnestablished()
        {
            // The stand-in has no device of this name, so the open never succeeds.
            var device = DanteAPI.Devices.OpenRemoteDevice("stagebox-1");

            Assert.False(device.IsOpen);
            Assert.Equal(SampleRateChangeRequestResult.StateUnestablished, device.SampleRateHandler.RequestSetSampleRate(48000));
            Assert.Equal(ClockStatusChangeRequestResult.StateUnestablished, device.ClockingStatusHandler.RequestClockingControlSetPreferredMaster(true));
            Assert.Null(device.SwitchVlanConfigHandler.SupportedSwitchVlanConfigs);
        }

        [Fact]
        public void ARegisteredDeviceWhoseIdChangesIsListedUnderItsNewIdOnly()
        {
            var device = new RegistryDevice();
            var oldId = new DeviceId(9, 9, 9, 9, 9, 9, 9, 1);
            var newId = new DeviceId(9, 9, 9, 9, 9, 9, 9, 2);
            device.ApplyDeviceId(oldId);
            Assert.True(DeviceRegistry.Instance.RegisterDevice(device));
            try
            {
                device.ApplyDeviceId(newId);

                Assert.Null(DeviceRegistry.Instance.GetDevices(oldId));
                Assert.Equal(new ConMonDevice[] { device }, DeviceRegistry.Instance.GetDevices(newId));
            }
            finally
            {
                DeviceRegistry.Instance.DeregisterDevice(device);
            }
        }

        private sealed class RegistryDevice : ConMonDevice
        {
            public RegistryDevice() : base(new DeviceConstructionArguments("registry-device", DanteAPI.ConMonClient))
            {
            }

            public override bool IsBuffering => false;
            public override bool StartBuffering(object token) => false;
            public override bool StopBuffering(object token) => false;
        }
    }
}
