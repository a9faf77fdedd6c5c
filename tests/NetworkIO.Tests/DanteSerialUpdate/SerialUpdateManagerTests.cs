using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.WelveZo.Implementation;
using Xunit;
using IProvidesConMonClient = PRIRORA.DanteSerialUpdate.IProvidesConMonClient;

namespace NetworkIO.Tests.DanteSerialUpdate
{
    /// <summary>
    /// The Updater's early bootstrap composes 011's SerialUpdateManager by MEF; the ConMon client
    /// the compatibility check and the serial message handler are exports the update server (024)
    /// hands in.
    /// </summary>
    public class SerialUpdateManagerTests
    {
        [Export(typeof(IProvidesConMonClient))]
        private sealed class HostConMonClient : IProvidesConMonClient
        {
            public Client ConMonClient => DanteAPI.ConMonClient;
            public event EventHandler ClientChanged { add { } remove { } }
        }

        [Export(typeof(IChecksDeviceCompatibility))]
        private sealed class HostCompatibilityChecker : IChecksDeviceCompatibility
        {
            public CompatibilityResult CheckDeviceCompatibility(Device browsingDevice, ushort gracePeriodMs) => CompatibilityResult.Unsupported;
        }

        [Export(typeof(MessageHandler))]
        private sealed class HostSerialMessageHandler : MessageHandler
        {
            protected override bool SendSerialData(string deviceName, byte[] bytes, uint length) => false;
        }

        [Fact]
        public void TheEarlyBootstrapStartsTheSerialUpdateManagerWhichRegistersThePriroraMessageHandler()
        {
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(SerialUpdateManager).Assembly),
                new TypeCatalog(typeof(HostConMonClient), typeof(HostCompatibilityChecker), typeof(HostSerialMessageHandler))));
            container.ComposeParts(new InitComponentImporter<IServerEarlyBootstrapComponent>());

            Assert.NotNull(SerialUpdateManager.Instance);
            Assert.NotNull(SerialUpdateManager.Instance.MessagingGateway);
            Assert.Same(PRIRORA.WelveZo.Implementation.Messaging.MessageHandler.Instance, VendorMessageHandlerCollection.Instance.GetHandler(Constants.PriroraVendorId));
        }
    }
}
