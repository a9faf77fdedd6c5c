using System.Diagnostics;
using System.IO;
using NetworkIO.Tests.DanteDotNet;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante;
using Xunit;

namespace NetworkIO.Tests.TempestDante
{
    /// <summary>
    /// The Tempest level as the program composes it: 083's command importer under the DANTE level,
    /// its service discovery browse loop run on the stand-in network.
    /// </summary>
    [Collection("Console")]
    public class TempestDiagnosticsTests
    {
        private static string Traced(System.Action action)
        {
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            ServiceDiscoveryManager.Trace.Listeners.Add(listener);
            try
            {
                action();
                listener.Flush();
                return trace.ToString();
            }
            finally
            {
                ServiceDiscoveryManager.Trace.Listeners.Remove(listener);
            }
        }

        [Fact]
        public void RefreshDanteDevicesButtonInvokesABrowse()
        {
            // The program's early composition registers 035's function.
            Assert.True(NetworkIO.Tests.UtilsLib.BootstrapCompositionTests.EarlyRun.Value);
            var button = new EventAssignerControl("RefreshDanteDevicesButton", AssignerRegularity.PerAutomatic, 35, 0);
            AssignerTests.TheAssigner.AssignByName(button, "RefreshDanteDevices", AssignerRegularity.PerAssigner, 0, 0, AssignerFunctionLocation.Here);

            var trace = Traced(() => button.Send(SwitchValueEventArgs.Press));

            Assert.Contains("Service discovery browse requested.", trace);
        }

        [Fact]
        public void ServiceDiscoveryBrowseLoopStartsAndStops()
        {
            string output = null;
            var trace = Traced(() => output = DanteDiagnosticsTests.Type("DANTE\nTempest\nServiceDiscovery\nSTArt\nSTOp\nSTOp\n..\nENVironments\n..\n..\n"));

            Assert.Contains("Service discovery browse loop started.", trace);
            Assert.Contains("Service discovery browse loop stopped.", trace);
            Assert.Contains("Service discovery browse loop not running.", trace);
            Assert.Contains("No TempestDante environments.", output);
        }
    }
}
