using System.Diagnostics;
using System.Threading;
using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.ConMon;
using DanteFacade.Domains;
using DanteFacade.Runtime;
using Xunit;

namespace NetworkIO.Tests.DanteFacadeTests
{
    // With the other tests that read the stand-in network: devices placed on it are seen by every browse.
    [Collection("Console")]
    public class DanteFacadeTests
    {
        class TestRuntime : DanteRuntime
        {
            public int Submits;
            public TestRuntime(DapiEnvironment env) : base(env, new TraceSource("DanteRuntimeTest")) { }
            protected override bool RuntimeWorkIsAvailable() => true;
            protected override void RuntimeSubmitExternalRequests(uint remainingMs) => Submits++;
        }

        class TestBrowser : Browser
        {
            public TestBrowser(DapiEnvironment env) : base(env, false, new TraceSource("BrowserTest")) { }
        }

        class TestClient : Client
        {
            public TestClient(ClientConfig config, DapiEnvironment env) : base(config, env, new TraceSource("ConMonTest")) { }
            public override string Name => "test";
            public SubscriptionRequest SubscribeToSerial(string deviceName)
            {
                var request = new SubscriptionRequest(ChannelType.Serial, deviceName);
                Subscribe(request);
                return request;
            }
            public ClientSubscription SerialSubscription(string deviceName) => GetSubscription(ChannelType.Serial, deviceName);
        }

        class TestDevices : DanteFacade.Routing.Devices
        {
            public TestDevices(DapiEnvironment env) : base(env, 8) { }
        }

        class TestDevice : DanteFacade.Routing.Device
        {
            public TestDevice(DanteFacade.Routing.Devices devices) : base(new[] { 1 }, devices) { }
            public void Open(DanteFacade.Routing.OpenRemoteRequest request) => OpenRemote(request);
            protected override void RefreshTxChannels() { }
            protected override void RefreshRxChannels() { }
            protected override void RefreshTxLabels() { }
            protected override void TxChannelMarkStale(uint index) { }
            protected override void RxChannelMarkStale(uint index) { }
            protected override void InvalidateAllChannels() { }
            protected override void TraceEvent(System.Enum level, int id, string message) { }
            protected override void QueryCapabilities() { }
            protected override void UpdateStaleComponent(DanteFacade.Routing.DeviceComponentId deviceComponentId) { }
        }

        [Fact]
        public void OpeningARoutingDeviceByNameThatNoDeviceCarriesFailsWithNotFound()
        {
            using (var env = new DapiEnvironment())
            using (var devices = new TestDevices(env))
            using (var device = new TestDevice(devices))
            {
                DanteFacade.Routing.OpenRemoteRequest answered = null;
                var request = new DanteFacade.Routing.OpenRemoteRequest("no-such-device", false) { Callback = r => answered = r };
                device.Open(request);
                Assert.Same(request, answered);
                Assert.Equal(Result.NotFound, request.Result);
                Assert.False(device.IsOpen);
                Assert.Equal(DanteFacade.Routing.DeviceState.Closed, device.State);
                Assert.Equal(1u, device.OpenAttemptsCount);
            }
        }

        [Fact]
        public void ConMonClientStartsConnectingToTheLocalServerAndFreesItsHandle()
        {
            using (var env = new DapiEnvironment())
            using (var config = new ClientConfig("test") { RequestLimit = 8 })
            {
                var client = new TestClient(config, env);
                // Connected once the runtime processes the server's answer; nothing runs it here.
                Assert.Equal(ClientState.Connecting, client.State);
                Assert.Equal(DanteFacade.Version.Null, client.ServerVersion);
                Assert.Null(client.InstanceId);
                client.Dispose();
                client.Dispose();
            }
        }

        class TestDomainHandler : DomainHandler
        {
            public TestDomainHandler(DapiEnvironment env) : base(env, new TraceSource("DomainTest")) { }
            public DomainHandlerState State => LastKnownState;
            public GetCurrentDomainInfoRequest Current()
            {
                var request = new GetCurrentDomainInfoRequest();
                GetCurrentDomainInfo(request);
                return request;
            }
        }

        [Fact]
        public void DomainHandlerWithoutADomainManagerIsDisconnectedInTheAdHocDomain()
        {
            using (var env = new DapiEnvironment())
            using (var handler = new TestDomainHandler(env))
            {
                Assert.Equal(DomainHandlerState.Disconnected, handler.State);
                var request = handler.Current();
                Assert.Equal(Result.Success, request.Result);
                Assert.True(request.CurrentDomainInfo.IsAdHocDomain);
            }
        }

        [Fact]
        public void EventLoopRunsPassesAndReturnsWhenToldToStop()
        {
            using (var env = new DapiEnvironment())
            {
                var runtime = new TestRuntime(env);
                int passes = 0;
                Assert.Equal(0u, runtime.DanteEventLoop(() => ++passes <= 3));
                Assert.Equal(3, runtime.Submits);
            }
        }

        [Fact]
        public void BrowsingANetworkWithoutDanteDevicesFindsNone()
        {
            using (var env = new DapiEnvironment())
            using (var browser = new TestBrowser(env))
            {
                Assert.True(browser.Start(new[] { 1 }));
                Assert.Equal(0u, browser.NumDevices);
                Assert.Empty(browser.Devices);
                Assert.Empty(Device.GetAllValidDevices());
                Assert.True(browser.Stop());
            }
        }

        [Fact]
        public void ManagerClientStartsWithoutAManagerAndOffersNoInterfaces()
        {
            using (var env = new DapiEnvironment())
            using (var manager = new ManagerClient(env, new TraceSource("ManagerTest"), "test"))
            {
                Assert.True(manager.ClientConnect());
                Assert.False(manager.IsReady);
                Assert.False(manager.SystemOptionsValid);
                Assert.Null(manager.AvailableInterfaces);
                Assert.Equal(DanteFacade.Version.Null, manager.ManagerVersion);
                Assert.False(manager.SetActiveInterfaces(new[] { "eth0" }));
            }
        }

        [Fact]
        public void DeviceFactoryStartsItsWorkerOnceAndStopsIt()
        {
            using (var env = new DapiEnvironment())
            using (var devices = new TestDevices(env))
            using (var factory = new DanteFacade.Routing.DeviceFactory(devices, new TraceSource("FactoryTest")))
            {
                Assert.True(factory.Start());
                Assert.False(factory.Start());
                Assert.True(factory.Stop(true));
                Assert.False(factory.Stop(true));
            }
        }

        [Fact]
        public void ARunningBrowseCountsAPlacedDeviceUntilItIsRemoved()
        {
            using (var env = new DapiEnvironment())
            using (var browser = new TestBrowser(env))
            {
                Assert.True(browser.Start(new[] { 1 }));
                var device = StandInNetwork.PlaceDevice("standin-browse", PRIRORA.WelveZo.Implementation.Constants.PriroraVendorId.Bytes, new byte[8], new byte[8]);
                try
                {
                    Assert.Equal(1u, browser.NumDevices);
                }
                finally
                {
                    StandInNetwork.RemoveDevice(device);
                }
                Assert.Equal(0u, browser.NumDevices);
            }
        }

        [Fact]
        public void AConMonSubscriptionToAPlacedDeviceIsHeldAndOneToANameNotOnTheNetworkIsNotFound()
        {
            var device = StandInNetwork.PlaceDevice("standin-sub", PRIRORA.WelveZo.Implementation.Constants.PriroraVendorId.Bytes, new byte[8], new byte[8]);
            try
            {
                using (var env = new DapiEnvironment())
                using (var config = new ClientConfig("test"))
                {
                    var runtime = new TestRuntime(env);
                    var client = new TestClient(config, env);
                    int passes = 0;
                    runtime.DanteEventLoop(() => ++passes <= 1);
                    Assert.Equal(ClientState.Connected, client.State);

                    var placed = client.SubscribeToSerial("standin-sub");
                    var absent = client.SubscribeToSerial("no-such-device");
                    passes = 0;
                    runtime.DanteEventLoop(() => ++passes <= 1);

                    Assert.Equal(Result.Success, placed.Result);
                    Assert.Equal(Result.NotFound, absent.Result);
                    var held = client.SerialSubscription("standin-sub");
                    Assert.True(held.IsValid);
                    Assert.Equal(RxStatus.Resolved, held.RxStatus);
                    Assert.Equal(new DeviceId(device.DeviceId), held.InstanceId.DanteDeviceId);
                    Assert.False(client.SerialSubscription("no-such-device").IsValid);
                    client.Dispose();
                }
            }
            finally
            {
                StandInNetwork.RemoveDevice(device);
            }
        }
    }
}
