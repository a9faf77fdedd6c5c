using DanteFacade.ConMon;
using DanteFacade.Domains;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;
using Xunit;

namespace NetworkIO.Tests.DanteDotNet
{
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
        public void TheBrowserDanteAPIStartsFindsAnEmptyNetworkAndStops()
        {
            var browser = DanteAPI.Browser;

            Assert.Empty(browser.Devices);
            Assert.Equal(0u, browser.NumDevices);
            Assert.True(browser.Stop());
        }

        [Fact]
        public void TheConMonClientTakesADeviceChannelSubscriptionAndItsUnsubscribeAndHoldsThemUntilConnected()
        {
            var client = DanteAPI.ConMonClient;

            Assert.True(DanteAPI.ConMonClientExists);
            Assert.Equal(ClientState.Disconnected, client.State);
            Assert.True(client.DeviceChannelSubscriber.Subscribe(new SubscriptionRequest(ChannelType.Status, "stagebox-1")));
            Assert.True(client.DeviceChannelSubscriber.Unsubscribe(new SubscriptionRequest(ChannelType.Status, "stagebox-1")));
            Assert.True(client.WorkIsAvailable());
            // Listed only once the ConMon server has confirmed it; the stand-in has no server.
            Assert.Empty(client.DeviceChannelSubscriber.AllSubscriptions);
        }

        [Fact]
        public void AKeepaliveServerMonitorsADeviceOnceUntilStoppedWithNoStatusBeforeTheServerConfirms()
        {
            PRIRORA.DanteDotNet.ConMon.Client client;
            using (var config = new PRIRORA.DanteDotNet.ConMon.ClientConfig("Keepalive", PRIRORA.DanteDotNet.ConMon.VendorMessageHandlerCollection.Instance, null))
            {
                client = new PRIRORA.DanteDotNet.ConMon.Client(config, DapiEnvironmentAccessor.Instance.DapiEnvironment, DanteAPI.DanteRuntime)
                {
                    KeepaliveEnvironment = new KeepaliveEnvironment(new System.Diagnostics.TraceSource("Keepalive"), update => update())
                };
            }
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
    }
}
