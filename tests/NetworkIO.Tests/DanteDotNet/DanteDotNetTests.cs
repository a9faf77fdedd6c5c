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
