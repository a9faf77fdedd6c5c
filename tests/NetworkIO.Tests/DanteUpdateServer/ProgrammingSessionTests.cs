using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.AssignerLib;
using PRIRORA.DanteUpdateServer;
using PRIRORA.NetworkTypes;
using PRIRORA.SerialUpdate;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace NetworkIO.Tests.DanteUpdateServer
{
    /// <summary>
    /// A firmware update of a placed stand-in stage box (020's plug-in: the base Dante session's
    /// 2 s timeouts), run as 025's DanteUpdate runs it: the update server's environment browses the
    /// device and prepares it for messaging, and a programming session sends the firmware pages over
    /// the device's serial data stream.
    /// </summary>
    [Collection("Console")]
    public class ProgrammingSessionTests
    {
        private static readonly byte[] StageBoxModel = { 0, 0, 0, 0, 0, 0x0B, 0x17, 0x8B };

        /// <summary>
        /// The Updater in a program of its own (an application domain): every 013 messaging gateway
        /// forwards each device answer to the process-wide device registry, so the gateways other
        /// tests of this process leave behind would hand the device's serial stream over once each.
        /// </summary>
        public sealed class Program : MarshalByRefObject
        {
            /// <summary>
            /// The Updater's compositions: the early one, then 082's bootstrap with 024's environment, whose
            /// bootstrapper composes 025's assigner functions with this domain's own assigner.
            /// </summary>
            private readonly Lazy<CompositionContainer> server = new Lazy<CompositionContainer>(() =>
            {
                Assert.NotNull(AssignerTests.TheAssigner);
                NetworkIO.Tests.DanteUpdate.UpdateDrivers.Compose();
                var bootstrap = typeof(TempestDanteEnvironment).Assembly.GetType("TempestDante.DanteBootstrapComponent");
                var container = new CompositionContainer(new AggregateCatalog(new TypeCatalog(bootstrap),
                    new AssemblyCatalog(typeof(Updater).Assembly), new AssemblyCatalog(typeof(SerialUpdateManager).Assembly), new AssemblyCatalog(Assembly.Load("DanteUpdateServer.Assigner"))));
                container.ComposeParts(new InitComponentImporter<IServerEarlyBootstrapComponent>());
                container.ComposeParts(new InitComponentImporter<IServerBootstrapComponent>());
                return container;
            });

            /// <summary>
            /// Places a device, updates it as DanteUpdate does and tells how the session ended, the pages
            /// the device received and whether it was told programming is done. stopAfterPages makes
            /// the device stop answering once it has received that many pages.
            /// </summary>
            public string Update(string name, int stopAfterPages)
            {
                var updater = server.Value.GetExportedValue<Updater>();
                var vendor = PRIRORA.WelveZo.Implementation.Constants.PriroraVendorId.Bytes;
                var device = StandInNetwork.PlaceDevice(name, vendor, vendor, StageBoxModel);
                device.AnsweredPages = stopAfterPages;
                try
                {
                    if (!SpinWait.SpinUntil(() => SerialUpdateManager.Instance.MessagingGateway.GetDevice(NetworkActivityHandler.Instance.Devices.Find(d => d.Name == name))?.State.IsValid == true, 10000)) return "not valid";
                    // As 025's version aggregator hands the browsed device on: the versioner opens its serial port, which the update looks up.
                    var browsed = NetworkActivityHandler.Instance.Devices.Find(d => d.Name == name);
                    server.Value.GetExportedValue<DeviceFirmwareVersioner>().DeviceAdded(browsed);
                    if (!SpinWait.SpinUntil(() => server.Value.GetExportedValue<ProgramDataPathLookup>().GetProgramDataDirectory(browsed) != null, 10000)) return "no port";
                    if (!updater.RunUpdate(new RunUpdateParams(name, null, null, true))) return "not run";
                    var session = updater.Session;
                    // An error ends the session before its cleanup has set device protect off.
                    SpinWait.SpinUntil(() => (session.State == State.Finished || session.State == State.Error) && !device.IsProtected, 30000);
                    return $"{session.State} {session.Error} pages {device.PagesReceived} done {device.ProgrammingDone} protected {device.IsProtected}";
                }
                finally
                {
                    StandInNetwork.RemoveDevice(device);
                }
            }
        }

        /// <summary>
        /// Places 1000 bytes of firmware (5 pages: the stage box session sends 240 bytes a page) and its Config.xml in the plug-in's folder.
        /// 076 names them by backslashed paths under the process folder: on Mono, XDocument.Load resolves
        /// the Config.xml path as a relative URI (the folder), and File reads the firmware path
        /// as one file name in the working directory, so the firmware is written there under that name too.
        /// </summary>
        internal static string[] PlaceFirmware(string pluginFolder = "DanteStageBoxFirmware")
        {
            string directory = ProgramDataHelper.HostProcessDirectoryPath + "\\" + pluginFolder;
            ProgramDataHelper.PrepareDirectoryPath(ref directory);
            string folder = Path.GetDirectoryName(new XmlUrlResolver().ResolveUri(null, directory + ProgramDataHelper.ConfigFileName).LocalPath);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "firmware.bin"), new byte[1000]);
            File.WriteAllBytes(directory + "firmware.bin", new byte[1000]);
            File.WriteAllText(Path.Combine(folder, ProgramDataHelper.ConfigFileName), "<config><version id=\"7\"/><targets><target index=\"0\"><nios filepath=\"firmware.bin\"/></target></targets></config>");
            return new[] { folder, directory + "firmware.bin" };
        }

        [Fact]
        public void AnUpdateSendsEveryPageAndEndsFinishedAndOneToADeviceThatStopsAnsweringStopsBeforeTheSave()
        {
            string[] firmware = PlaceFirmware();
            try
            {
                var domain = AppDomain.CreateDomain("Updater", null, AppDomain.CurrentDomain.SetupInformation);
                var program = (Program)domain.CreateInstanceAndUnwrap(typeof(Program).Assembly.FullName, typeof(Program).FullName);

                Assert.Equal("Finished None pages 5 done True protected False", program.Update("stagebox-update", int.MaxValue));
                // The device stops answering after its first page: the second is sent three times, unconfirmed,
                // and the programming stops before the save. The session ends in error: in the send timeout, or with
                // no error code when the programmer's timed-out report (posted by its BackgroundWorker) comes after
                // the failed programming has put the session in error.
                Assert.Matches("^(Error TimedOutSending|Error None) pages 4 done False protected False$", program.Update("stagebox-silent", 1));
                AppDomain.Unload(domain);
            }
            finally
            {
                Directory.Delete(firmware[0], true);
                File.Delete(firmware[1]);
            }
        }
    }
}
