using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.WelveZo.Implementation;
using Xunit;

namespace NetworkIO.Tests.DanteSerialUpdate
{
    /// <summary>
    /// The Updater's early bootstrap composes 011's SerialUpdateManager by MEF; the ConMon client,
    /// the compatibility check and the serial message handler are the update server's (024) exports.
    /// </summary>
    public class SerialUpdateManagerTests
    {
        [Fact]
        public void TheEarlyBootstrapStartsTheSerialUpdateManagerWhichRegistersThePriroraMessageHandler()
        {
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(SerialUpdateManager).Assembly),
                new AssemblyCatalog(typeof(PRIRORA.DanteUpdateServer.Updater).Assembly)));
            container.ComposeParts(new InitComponentImporter<IServerEarlyBootstrapComponent>());

            Assert.NotNull(SerialUpdateManager.Instance);
            Assert.NotNull(SerialUpdateManager.Instance.MessagingGateway);
            Assert.Same(PRIRORA.WelveZo.Implementation.Messaging.MessageHandler.Instance, VendorMessageHandlerCollection.Instance.GetHandler(Constants.PriroraVendorId));
        }

        [Fact]
        public void ASecondConfigureWhileTheFirstSubscriptionIsInProgressSendsNoSecondSubscription()
        {
            var configuration = new DeviceSubscriptionsConfiguration(DanteAPI.ConMonClient, "stagebox-2");

            Assert.NotNull(configuration.ConfigureAsync(10000));
            Assert.Null(configuration.ConfigureAsync(10000));
            Assert.True(configuration.Abort());
        }
    }
}
