using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteUpdateServer;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using MessageHandler = PRIRORA.WelveZo.Implementation.Messaging.MessageHandler;
using Xunit;
using Constants = PRIRORA.WelveZo.Implementation.Constants;
using Version = PRIRORA.WelveZo.Version;

namespace NetworkIO.Tests.DanteUpdate
{
    /// <summary>
    /// The nine firmware update plug-ins as the Updater composes them (063 UpdateDriverComposer).
    /// The registries are process-wide, so they are composed once.
    /// </summary>
    internal static class UpdateDrivers
    {
        private static readonly Lazy<bool> composed = new Lazy<bool>(() =>
        {
            PRIRORA.A16_D16.Update.DriverComposer.ComposeDriver();
            PRIRORA.A32.Update.DriverComposer.ComposeDriver();
            PRIRORA.D64.Update.DriverComposer.ComposeDriver();
            PRIRORA.DanteMezzCard.Update.DriverComposer.ComposeDriver();
            PRIRORA.DanteStageBox.Update.DriverComposer.ComposeDriver();
            PRIRORA.GPIO32.Update.DriverComposer.ComposeDriver();
            PRIRORA.PatchR.Update.DriverComposer.ComposeDriver();
            PRIRORA.SB_16_12.Update.DriverComposer.ComposeDriver();
            PRIRORA.SB_32_24.Update.DriverComposer.ComposeDriver();
            return true;
        });

        public static void Compose() => _ = composed.Value;
    }

    // Places devices on the stand-in network, which every running browse sees.
    [Collection("Console")]
    public class UpdateDriverTests
    {
        // Folder, a contract version the handler offers the device and one it does not.
        public static TheoryData<string, Version, Version> Drivers => new TheoryData<string, Version, Version>
        {
            { "A16_D16_Firmware", new Version(2, 0), new Version(1, 0) },
            { "A32_Firmware", new Version(3, 0), new Version(1, 0) },
            { "D64_Firmware", new Version(2, 0), new Version(1, 0) },
            { "DanteMezzCardFirmware", Version.None, new Version(3, 0) },
            { "DanteStageBoxFirmware", new Version(1, 1), new Version(3, 0) },
            { "GPIO32_Firmware", new Version(3, 0), new Version(1, 0) },
            { "PatchR_Firmware", new Version(3, 0), new Version(2, 0) },
            { "SB_16_12_Firmware", new Version(1, 0), new Version(4, 0) },
            { "SB_32_24_Firmware", new Version(3, 0), new Version(4, 0) },
        };

        [Theory]
        [MemberData(nameof(Drivers))]
        public void EachComposedPluginPairsItsHandlerWithItsFirmwareFolderAndReadsTheFilesPlacedThere(string folder, Version offered, Version refused)
        {
            UpdateDrivers.Compose();
            IProvidesProgramDataPath provider = ProgramDataPathProvidersRegistry.Instance.All
                .First(p => p.DirectoryPath == ProgramDataHelper.HostProcessDirectoryPath + "\\" + folder);
            var handler = provider.DeviceHandler;

            // The handler the path provider names is the one registered for the devices; the
            // contract versions it offers are the ones the device's comms negotiation may agree.
            Assert.Contains(handler, ProgrammableDeviceHandlerRegistry.Instance.All);
            Assert.Contains(offered, handler.SupportedDeviceContractVersions);
            Assert.DoesNotContain(refused, handler.SupportedDeviceContractVersions);

            // Where the update reads the folder's Config.xml: on Mono the backslashed path is
            // resolved under the working directory, which is the test's base directory.
            string directory = provider.DirectoryPath;
            ProgramDataHelper.PrepareDirectoryPath(ref directory);
            string config = new XmlUrlResolver().ResolveUri(null, directory + ProgramDataHelper.ConfigFileName).LocalPath;
            string firmwareFolder = Path.GetDirectoryName(config);
            Assert.StartsWith(AppDomain.CurrentDomain.BaseDirectory, firmwareFolder);
            if (Directory.Exists(firmwareFolder)) Directory.Delete(firmwareFolder, true);
            try
            {
                Assert.Null(ProgramDataHelper.GetFilePaths(provider.DirectoryPath));

                Directory.CreateDirectory(firmwareFolder);
                File.WriteAllBytes(Path.Combine(firmwareFolder, "firmware.bin"), new byte[] { 1, 2, 3 });
                File.WriteAllText(config, "<config><version id=\"7\"/><targets><target index=\"0\"><nios filepath=\"firmware.bin\"/></target></targets></config>");

                var files = ProgramDataHelper.GetFilePaths(provider.DirectoryPath);
                Assert.Equal(directory + "firmware.bin", Assert.Single(files).Value);
                Assert.Equal(7u, ProgramDataHelper.GetVersionId(provider.DirectoryPath));
            }
            finally
            {
                Directory.Delete(firmwareFolder, true);
            }
        }

        // Folder and the low bytes of a model id its handler supports (the rest are zeros).
        public static TheoryData<string, byte[]> Models => new TheoryData<string, byte[]>
        {
            { "A16_D16_Firmware", new byte[] { 0xAB, 0x17, 0x99 } },
            { "A32_Firmware", new byte[] { 0xAB, 0x17, 0x9A } },
            { "D64_Firmware", new byte[] { 0xAB, 0x17, 0x9B } },
            { "DanteMezzCardFirmware", new byte[] { 0x06, 0x2D, 0x03, 0x41 } },
            { "DanteStageBoxFirmware", new byte[] { 0x0B, 0x17, 0x8B } },
            { "GPIO32_Firmware", new byte[] { 0xAB, 0x17, 0x9C } },
            { "PatchR_Firmware", new byte[] { 0xAB, 0x17, 0x9E } },
            { "SB_16_12_Firmware", new byte[] { 0xAB, 0x17, 0x97 } },
            { "SB_32_24_Firmware", new byte[] { 0xAB, 0x17, 0x98 } },
        };

        class TestRuntime : DanteFacade.Runtime.DanteRuntime
        {
            public TestRuntime(DanteFacade.DapiEnvironment env) : base(env, new System.Diagnostics.TraceSource("UpdateRuntime")) { }
            protected override bool RuntimeWorkIsAvailable() => true;
            protected override void RuntimeSubmitExternalRequests(uint remainingMs) { }
        }

        class TestBrowser : Browser
        {
            public TestBrowser(DanteFacade.DapiEnvironment env) : base(env, false, new System.Diagnostics.TraceSource("UpdateBrowser")) { }
        }

        static byte[] Id(byte[] low) => new byte[8 - low.Length].Concat(low).ToArray();

        [Theory]
        [MemberData(nameof(Models))]
        public void ABrowsedDeviceOfTheHandlersModelPassesTheFilterItRegisteredAndItsHandlerAndOneOfAnotherModelIsRefused(string folder, byte[] model)
        {
            UpdateDrivers.Compose();
            var handler = ProgramDataPathProvidersRegistry.Instance.All
                .First(p => p.DirectoryPath == ProgramDataHelper.HostProcessDirectoryPath + "\\" + folder).DeviceHandler;
            // As the update server filters browsed nodes: one specification of every registered filter.
            var filters = NodeFilterProvidersImporter.Instance.BuildFilterSpecification().Filters;
            var own = filters.Where(f => f.Predicate.Method.DeclaringType.Assembly == handler.GetType().Assembly).ToArray();
            Assert.NotEmpty(own);

            byte[] vendor = Constants.PriroraVendorId.Bytes;
            var placedMine = StandInNetwork.PlaceDevice(folder + "-mine", vendor, vendor, Id(model));
            var placedOther = StandInNetwork.PlaceDevice(folder + "-other", vendor, vendor, Id(new byte[] { 0xAB, 0x17, 0x9D }));
            try
            {
                using (var env = new DanteFacade.DapiEnvironment())
                using (var browser = new TestBrowser(env))
                {
                    Assert.True(browser.Start(new[] { 1 }));
                    int passes = 0;
                    new TestRuntime(env).DanteEventLoop(() => ++passes <= 1);
                    Device mine = browser.Devices.Single(d => d.Name == placedMine.Name);
                    Device other = browser.Devices.Single(d => d.Name == placedOther.Name);

                    Assert.All(own, f => Assert.True(f.Predicate(mine)));
                    Assert.True(handler.HandlesDevice(mine));
                    Assert.All(own, f => Assert.False(f.Predicate(other)));
                    Assert.False(handler.HandlesDevice(other));
                    Assert.DoesNotContain(filters, f => f.Predicate(other));
                }
            }
            finally
            {
                StandInNetwork.RemoveDevice(placedMine);
                StandInNetwork.RemoveDevice(placedOther);
            }
        }

        /// <summary>
        /// The device side of the update (024's DeviceMessagingPreparation, not yet built) builds
        /// a browsed device's 013 device with its handler's contract versions, composes it and sets
        /// it online; the bulk status request that follows (after 013's own random delay of 1.5 to
        /// 6 s) is answered with the device's contract version, which agrees or fails the contract.
        /// </summary>
        [Fact]
        public void ThePlacedDevicesContractVersionIsAgreedWhenItsHandlerSupportsItAndFailsOtherwise()
        {
            UpdateDrivers.Compose();
            var handler = ProgramDataPathProvidersRegistry.Instance.All
                .First(p => p.DirectoryPath == ProgramDataHelper.HostProcessDirectoryPath + "\\PatchR_Firmware").DeviceHandler;
            // As the update's SerialUpdateManager registers it: PRIRORA control answers reach 013's gateways.
            VendorMessageHandlerCollection.Instance.RegisterVendorMessageHandler(MessageHandler.Instance);
            DanteAPI.DanteRuntime.Start();
            Assert.True(System.Threading.SpinWait.SpinUntil(() => DanteAPI.ConMonClient.State == DanteFacade.ConMon.ClientState.Connected, 10000));

            byte[] vendor = Constants.PriroraVendorId.Bytes, model = Id(new byte[] { 0xAB, 0x17, 0x9E });
            var supported = StandInNetwork.PlaceDevice("patchr-3-0", vendor, vendor, model);
            var unsupported = StandInNetwork.PlaceDevice("patchr-2-0", vendor, vendor, model);
            supported.ContractVersion = new System.Version(3, 0);
            unsupported.ContractVersion = new System.Version(2, 0);
            var gateway = new PriroraConMonMessagingGateway();
            var devices = new[] { supported, unsupported }.Select(placed => (IxsaRio)gateway.BuildOnlineDevice(new DeviceId(placed.DeviceId),
                new PriroraDeviceConstructionArguments(placed.Name, DanteAPI.ConMonClient, new HashSet<Version>(handler.SupportedDeviceContractVersions)))).ToArray();
            try
            {
                foreach (var device in devices)
                {
                    device.Compose(new Dictionary<ComponentId, IxsaRioComponent> { { SerialDataStreamComponent.ComponentId, new SerialDataStreamComponent() } });
                    device.IsOnline = true;
                }
                Assert.True(System.Threading.SpinWait.SpinUntil(() => devices.All(d => d.CommsContractNegotiator.AgreementStatus != AgreementStatus.Pending), 10000));
                Assert.Equal(AgreementStatus.Agreed, devices[0].CommsContractNegotiator.AgreementStatus);
                Assert.Equal(AgreementStatus.Failed, devices[1].CommsContractNegotiator.AgreementStatus);
            }
            finally
            {
                foreach (var device in devices) gateway.RemoveDevice(device);
                StandInNetwork.RemoveDevice(supported);
                StandInNetwork.RemoveDevice(unsupported);
            }
        }
    }
}
