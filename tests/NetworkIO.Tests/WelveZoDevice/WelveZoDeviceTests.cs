using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DanteFacade;
using NetworkIO.Tests.DanteDotNet;
using PRIRORA.DanteDotNet;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Device.TxBuffering;
using Xunit;
using Version = PRIRORA.WelveZo.Version;

namespace NetworkIO.Tests.WelveZoDevice
{
    /// <summary>
    /// 013's messaging gateway builds a PRIRORA ConMon device and registers it in the device
    /// registry that 014's DANTE>PRIRORA commands read; BUFFERTX toggles its Tx buffering.
    /// </summary>
    [Collection("Console")]
    public class WelveZoDeviceTests
    {
        [Fact]
        public void AGatewayBuiltDeviceIsListedAndBufferTxStartsAndStopsItsBuffering()
        {
            var gateway = new PriroraConMonMessagingGateway();
            var device = (IxsaRio)gateway.BuildOfflineDevice(new PriroraDeviceConstructionArguments(
                "stagebox-7", DanteAPI.ConMonClient, new HashSet<Version> { new Version(1, 0) }));
            try
            {
                Assert.Contains(device, DeviceRegistry.Instance.AllDevices);

                var output = DanteDiagnosticsTests.Type("DANTE\nPRIRORA\nDevices\nBUFFERTX stagebox-7 true\n..\n..\n");
                Assert.Contains("stagebox-7", output);
                Assert.Contains("set TX buffering state to True for [stagebox-7]", output);
                Assert.True(device.TxBuffer.IsBuffering);

                // The same command instance owns the buffering, so its stop releases it.
                output = DanteDiagnosticsTests.Type("DANTE\nPRIRORA\nBUFFERTX stagebox-7 false\nBUFFERTX nobody true\n..\n..\n");
                Assert.False(device.TxBuffer.IsBuffering);
                Assert.Contains("Failed to resolve \"nobody\" to a device.", output);
            }
            finally
            {
                gateway.RemoveDevice(device);
            }

            Assert.DoesNotContain(device, DeviceRegistry.Instance.AllDevices);
        }

        [Fact]
        public void ADeviceWhoseIdentityChangesIsListedUnderItsNewIdentityOnly()
        {
            var gateway = new PriroraConMonMessagingGateway();
            var device = (IxsaRio)gateway.BuildOfflineDevice(new PriroraDeviceConstructionArguments(
                "stagebox-9", DanteAPI.ConMonClient, new HashSet<Version> { new Version(1, 0) }));
            var first = new DeviceId(9, 9, 9, 9, 9, 9, 9, 1);
            var second = new DeviceId(9, 9, 9, 9, 9, 9, 9, 2);
            try
            {
                device.ApplyDeviceId(first);
                device.ApplyDeviceId(second);

                Assert.Null(DeviceRegistry.Instance.GetDevices(first));
                Assert.Equal(new[] { device }, DeviceRegistry.Instance.GetDevices(second));
            }
            finally
            {
                gateway.RemoveDevice(device);
            }
        }
    
        /// <summary>A requester as the host would hand one in; nothing in the program exports one.</summary>
        private sealed class Requester : IRequestsGlobalPriroraConMonTxBuffering
        {
            public bool RequestedState { get; private set; }
            public event EventHandler RequestedStateChanged;

            public void Request(bool state)
            {
                RequestedState = state;
                RequestedStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [Fact]
        public void TheServerBootstrapConstructsTheGlobalTxBufferingActivatorWhichBuffersEveryDeviceOnRequest()
        {
            var requester = new Requester();
            var container = new CompositionContainer(new AssemblyCatalog(typeof(IxsaRio).Assembly));
            container.ComposeExportedValue<IRequestsGlobalPriroraConMonTxBuffering>(requester);
            container.ComposeParts(new InitComponentImporter<IServerBootstrapComponent>());

            var gateway = new PriroraConMonMessagingGateway();
            var device = (IxsaRio)gateway.BuildOfflineDevice(new PriroraDeviceConstructionArguments(
                "stagebox-8", DanteAPI.ConMonClient, new HashSet<Version> { new Version(1, 0) }));
            try
            {
                requester.Request(true);
                Assert.True(device.TxBuffer.IsBuffering);
                requester.Request(false);
                Assert.False(device.TxBuffer.IsBuffering);
            }
            finally
            {
                gateway.RemoveDevice(device);
            }
        }
    }
}
