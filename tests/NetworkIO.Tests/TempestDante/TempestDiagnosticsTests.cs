using System.Diagnostics;
using System.IO;
using NetworkIO.Tests.DanteDotNet;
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
        [Fact]
        public void ServiceDiscoveryBrowseLoopStartsAndStops()
        {
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            ServiceDiscoveryManager.Trace.Listeners.Add(listener);
            try
            {
                var output = DanteDiagnosticsTests.Type("DANTE\nTempest\nServiceDiscovery\nSTArt\nSTOp\nSTOp\n..\nENVironments\n..\n..\n");

                listener.Flush();
                Assert.Contains("Service discovery browse loop started.", trace.ToString());
                Assert.Contains("Service discovery browse loop stopped.", trace.ToString());
                Assert.Contains("Service discovery browse loop not running.", trace.ToString());
                Assert.Contains("No TempestDante environments.", output);
            }
            finally
            {
                ServiceDiscoveryManager.Trace.Listeners.Remove(listener);
            }
        }
    }
}
