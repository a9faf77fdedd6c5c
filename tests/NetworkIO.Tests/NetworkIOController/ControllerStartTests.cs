using System.Diagnostics;
using System.IO;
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
        /// PackageSite's static constructor and OnStartup up to the classification handlers, in their
        /// order (PackageSite derives from WPF's Application, which Mono cannot load).
        /// </summary>
        public sealed class Controller : ProgramRunner
        {
            protected override void Run()
            {
                var cryptographyTrace = New("Severity", "PRIRORA.Severity.SeverityTraceSource", "PcCryptography", SourceLevels.Information, true, true);
                Call("TalbeVik", "PRIRORA.TalbeVik.Cryptography.Cryptography", "SetCryptographyProvider",
                    New("TalbeVik.Platform", "PRIRORA.TalbeVik.Platform.Cryptography.PcCryptography", cryptographyTrace));
                Call("NetworkIOController", "NetworkIOController.Program", "Init");
                var trace = New("Severity", "PRIRORA.Severity.SeverityTraceSource", "App");
                Directory.CreateDirectory((string)Get("UtilsLib", "PRIRORA.UtilsLib.SystemFilePaths", "ConfigFileDir"));
                Call("GenericFunction", "PRIRORA.GenericFunctionLib.ConsoleStorageGenericStorage", "LoadValuesFromFile");
                Call("GenericFunction", "PRIRORA.GenericFunctionLib.UserStorageGenericStorage", "LoadValuesFromFile");
                Call("NetworkIOController", "NetworkIOController.CoreComponents", "Initialise");
                Call(TypeOf("UtilsLib.Platform", "PRIRORA.UtilsLib.Platform.Composition.IServerBootstrapComponent"),
                    "UtilsLib.Platform", "PRIRORA.UtilsLib.Platform.Composition.BootstrapComposition", "Run", trace);
            }
        }

        [Fact]
        public void TheComposedLevelsAnswerAtTheControllerPromptAndExitEndsTheInterpreter()
        {
            var controller = ProgramDomain.Create<Controller>("NetworkIOController", "062_NetworkIOController");
            string failure = controller.Start();
            Assert.True(failure == null, failure + controller.Output);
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
                ProgramDomain.Send(client, "exit");
                Assert.True(controller.InterpreterEnds(5000));
            }
        }
    }
}
