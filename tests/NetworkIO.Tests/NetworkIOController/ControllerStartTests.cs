using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using NetworkIO.Tests.Programs;
using Xunit;

namespace NetworkIO.Tests.NetworkIOController
{
    /// <summary>
    /// The Controller's start in its own program folder, on the stand-in Dante network: the console
    /// levels it joins answer on its telnet console, and EXIT ends the interpreter.
    /// </summary>
    [Collection("Programs")]
    public class ControllerStartTests
    {
        /// <summary>
        /// App's static constructor and OnStartup up to the classification handlers, in their
        /// order (App derives from WPF's Application, which Mono cannot load), with an A16.D16
        /// an SB 32.24 and a D64 on the stand-in network before it.
        /// </summary>
        public sealed class Controller : ProgramRunner
        {
            /// <summary>The vendor protocol's input mute (PRIRORA.WelveZo.ParameterId.InputMute).</summary>
            public const uint InputMute = 24;

            private readonly System.Collections.Generic.Dictionary<string, StandInDevice> placed = new System.Collections.Generic.Dictionary<string, StandInDevice>();

            /// <summary>
            /// Places a device as the maker's devices browse: manufacturer text PRIRORA (what 084's
            /// PriroraDeviceClassification reads), no contract version, its Dante transmit and receive
            /// channels; it holds its 16 inputs' mutes, off.
            /// </summary>
            private void Place(string name, byte model, int txChannels, int rxChannels)
            {
                byte[] vendor = PRIRORA.WelveZo.Implementation.Constants.PriroraVendorId.Bytes;
                var device = StandInNetwork.PlaceDevice(name, vendor, System.Text.Encoding.ASCII.GetBytes("PRIRORA\0"), new byte[] { 0, 0, 0, 0, 0, 0xAB, 0x17, model });
                device.TxChannelCount = txChannels;
                device.RxChannelCount = rxChannels;
                for (uint channel = 1; channel <= 16; channel++) device.SetParameter(InputMute, 0, channel);
                placed[name] = device;
            }

            /// <summary>The input mute the placed device holds for a channel.</summary>
            public uint? Mute(string name, uint channel) => placed[name].GetParameter(InputMute, channel);

            /// <summary>Makes the placed device send a metering message of its channels' peaks (dB below full scale, 0 a clip).</summary>
            public void SendMetering(string name, byte[] txPeaks, byte[] rxPeaks) => placed[name].SendMetering(txPeaks, rxPeaks);

            /// <summary>The level a Dante meter slot holds (PRIRORA.MeterSlotsLib.MeterSlots).</summary>
            public double MeterLevel(int slot) => (double)Call("MeterSlots", "PRIRORA.MeterSlotsLib.MeterSlots", "GetRawMeterValue",
                New("NetworkTypes", "PRIRORA.NetworkTypes.MeterEntry", System.Enum.Parse(TypeOf("NetworkTypes", "PRIRORA.NetworkTypes.MeterDomain"), "Dante"), (short)0, slot));

            /// <summary>The sample rate the placed device holds.</summary>
            public uint SampleRate(string name) => placed[name].SampleRate;

            /// <summary>What the placed device reports over ConMon status: its address, manufacturer name and model name.</summary>
            public string[] Status(string name) => new[] { placed[name].Address.ToString(), placed[name].ManufacturerName, placed[name].ModelName };

            /// <summary>Takes the device off the network.</summary>
            public void Remove(string name) => StandInNetwork.RemoveDevice(placed[name]);

            /// <summary>Places the removed device on the network again.</summary>
            public void PlaceAgain(string name) => StandInNetwork.PlaceDevice(placed[name]);

            /// <summary>Stops the telnet console (its listener and clients), so that a later start in this process can listen on its port.</summary>
            public void StopConsole()
            {
                Call("CmdInterp", "PRIRORA.Telnet.TelnetListener", "StopServer");
                Call("CmdInterp", "PRIRORA.Telnet.TelnetListener", "RemoveAllClients");
            }

            protected override void Run()
            {
                Place("a16d16-one", 0x99, 16, 16);
                Place("sb3224-two", 0x98, 32, 24);
                Place("d64-three", 0x9B, 64, 64);
                var cryptographyTrace = New("Severity", "PRIRORA.Severity.SeverityTraceSource", "PcCryptography", SourceLevels.Information, true, true);
                Call("TalbeVik", "PRIRORA.TalbeVik.Cryptography.Cryptography", "SetCryptographyProvider",
                    New("TalbeVik.Platform", "PRIRORA.TalbeVik.Platform.Cryptography.PcCryptography", cryptographyTrace));
                Call("NetworkIOController", "NetworkIOController.Program", "Init");
                var trace = New("Severity", "PRIRORA.Severity.SeverityTraceSource", "App");
                Directory.CreateDirectory((string)Get("UtilsLib", "PRIRORA.UtilsLib.SystemFilePaths", "ConfigFileDir"));
                Call("GenericFunction", "PRIRORA.GenericFunctionLib.ConsoleStorageGenericStorage", "LoadValuesFromFile");
                Call("GenericFunction", "PRIRORA.GenericFunctionLib.UserStorageGenericStorage", "LoadValuesFromFile");
                Call("NetworkIOController", "NetworkIOController.CoreComponents", "Initialise");
                // The bootstrap's catalog, the program folder's *.dll and *.exe, as Windows finds it: Mono's MEF skips
                // the exe (it holds WPF types), so its one export, AspectCollection (IEnvironment, which 084's browse
                // chain imports), is added to the catalog by its type.
                string folder = (string)Get("UtilsLib", "PRIRORA.UtilsLib.ProcessUtil", "ExecutableDirectory");
                var directoryCatalog = TypeOf("UtilsLib.Platform", "PRIRORA.UtilsLib.Platform.Composition.SafeDirectoryCatalog");
                TypeOf("UtilsLib.Platform", "PRIRORA.UtilsLib.Platform.Composition.BootstrapComposition").GetField("sm_Container", BindingFlags.Static | BindingFlags.NonPublic)
                    .SetValue(null, new CompositionContainer(new AggregateCatalog(
                        (ComposablePartCatalog)System.Activator.CreateInstance(directoryCatalog, folder, "*.dll", trace),
                        (ComposablePartCatalog)System.Activator.CreateInstance(directoryCatalog, folder, "*.exe", trace),
                        new TypeCatalog(TypeOf("NetworkIOController", "NetworkIOController.AspectCollection")))));
                Call(TypeOf("UtilsLib.Platform", "PRIRORA.UtilsLib.Platform.Composition.IServerBootstrapComponent"),
                    "UtilsLib.Platform", "PRIRORA.UtilsLib.Platform.Composition.BootstrapComposition", "Run", trace);
            }
        }

        /// <summary>
        /// From the Controller's own start: its levels answer, the placed devices are browsed and their drivers
        /// built; the first is owned and an input's mute set through its PARAM command reaches the device; a
        /// device that leaves goes Offline and is purged, one that comes back at once stays Online; SNAPshot
        /// ClearPhysicalDevices purges every online driver; EXIT ends the interpreter.
        /// </summary>
        [Fact]
        public void TheControllerFindsThePlacedDevicesControlsThemAndPurgesOneThatLeaves()
        {
            var controller = ProgramDomain.Create<Controller>("NetworkIOController", "062_NetworkIOController");
            controller.ForgetStoredUserValues();
            string failure = controller.Start();
            Assert.True(failure == null, failure + controller.Output);
            // The console is stopped however the test ends, so that the next start in this process can listen on its port.
            try
            {
                using (var client = ProgramDomain.Connect(2451))
                {
                    string listing = ProgramDomain.Type(client, "?", "Controller>");
                    Assert.Contains("Controller>", listing);
                    foreach (var level in new[] { "ASSigner", "StatusBar", "PROFiling", "THReads", "Network", "DanteDomains", "SOLRALOR", "DANTE" })
                    {
                        Assert.Contains(level, listing);
                    }
                    // The drivers composed by CoreComponents (035's, 085's) and Program.Init's status bar registered their functions.
                    string functions = ProgramDomain.Type(client, "assigner lfuncs", "Controller>");
                    Assert.Contains("ID: RefreshDanteDevices PerAssigner 0 0", functions);
                    Assert.Contains("ID: SupportedDeviceClassifications PerAssigner 0 0", functions);
                    Assert.Contains("ID: Controller Status Bar PerAssigner 0 0", functions);

                    string browsed = ProgramDomain.Type(client, "dante browsing devices", "sb3224-two");
                    Assert.Contains("a16d16-one", browsed);
                    Assert.Contains("sb3224-two", browsed);
                    string drivers = ProgramDomain.Type(client, "dante iodevice stagebox showdevices", "SB 32.24 [\"sb3224-two\"]");
                    Assert.Contains("A16.D16 [\"a16d16-one\"]", drivers);
                    Assert.Contains("SB 32.24 [\"sb3224-two\"]", drivers);
                    Assert.Contains("Device at 0: \"a16d16-one\"", ProgramDomain.Type(client, "dante iodevice d0 name", "Device at 0"));

                    // Ownership is taken once the device's status has reached the driver, after its contract is agreed
                    // (1.5 to 6 s after the start): the line is typed again until its channels take it.
                    const string owned = "Set \"PRIRORA.MixedFormatStageBox.AnalogueInputParameterId.LocalOwnershipState\" to \"OwnedByMe\"";
                    Assert.Contains(owned, ProgramDomain.Type(client, "dante iodevice d0 param -p LocalOwnershipState -v OwnedByMe", owned, 15));
                    Assert.Matches("DeviceParameterId.LocalOwnershipState +OwnedByMe", ProgramDomain.Type(client, "dante iodevice d0 param -p DeviceParameterId.LocalOwnershipState", "Controller>"));
                    Assert.Matches("AnalogueInputParameterId.LocalOwnershipState +OwnedByMe", ProgramDomain.Type(client, "dante iodevice d0 param -d Analogue -s Input -n 1 -p LocalOwnershipState", "OwnedByMe"));
                    // The first analogue input's mute, AnalogueInputParameterId.Ownership ([ParameterId(ParameterId.InputMute)]).
                    const string muted = "Set \"PRIRORA.MixedFormatStageBox.AnalogueInputParameterId.Ownership\" to \"True\"";
                    Assert.Contains(muted, ProgramDomain.Type(client, "dante iodevice d0 param -d Analogue -s Input -n 1 -p InputParameterId.Ownership -v True", muted));
                    Assert.True(SpinWait.SpinUntil(() => controller.Mute("a16d16-one", 1) == 1, 5000));

                    // 007 reports a removed device Offline after its 15 s grace period; the one back at once stays Online
                    // (its old node's Offline comes a second before the other's).
                    controller.Remove("sb3224-two");
                    controller.PlaceAgain("sb3224-two");
                    Thread.Sleep(1000);
                    controller.Remove("a16d16-one");
                    string devices = null;
                    Assert.True(SpinWait.SpinUntil(() => Regex.IsMatch(devices = ProgramDomain.Type(client, "dante iodevice devices", "Controller>"), "a16d16-one +A16.D16 +Offline"), 30000), devices);
                    Assert.True(Regex.IsMatch(devices, "sb3224-two +SB 32.24 +Online"), devices);
                    Assert.Contains("Purged a16d16-one.", ProgramDomain.Type(client, "dante iodevice purge a16d16-one", "Purged"));
                    Assert.DoesNotMatch("a16d16-one +A16.D16", ProgramDomain.Type(client, "dante iodevice devices", "sb3224-two"));
                    // Back on the network, the purged device gets a driver again.
                    controller.PlaceAgain("a16d16-one");
                    Assert.True(SpinWait.SpinUntil(() => Regex.IsMatch(devices = ProgramDomain.Type(client, "dante iodevice devices", "Controller>"), "a16d16-one +A16.D16 +Online"), 10000), devices + controller.Output);
                    // ClearPhysicalDevices purges every driver, online ones too (the D64's refreshes routing as it goes offline).
                    Assert.Matches("d64-three +D64 +Online", devices);
                    Assert.DoesNotContain("failed", ProgramDomain.Type(client, "solralor snapshot clearphysicaldevices -a", "Controller>"));
                    Assert.Contains("No devices found.", ProgramDomain.Type(client, "dante iodevice devices", "Controller>"));

                    ProgramDomain.Send(client, "exit");
                    Assert.True(controller.InterpreterEnds(5000));
                }
            }
            finally
            {
                controller.StopConsole();
            }
        }
    }
}
