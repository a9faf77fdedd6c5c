using System;
using System.IO;
using System.Linq;
using System.Xml;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.SerialUpdate;
using Xunit;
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
    }
}
