using NetworkIO.Tests.DanteDotNet;
using Xunit;

namespace NetworkIO.Tests.WelveZoDiagnostics
{
    /// <summary>
    /// The DANTE>PRIRORA level: 015's VendorCommandLevel is an ICommand export that 008's DANTE
    /// level imports by MEF, with the imported vendor commands under it.
    /// </summary>
    [Collection("Console")]
    public class WelveZoDiagnosticsTests
    {
        [Fact]
        public void OperationsUnderDantePrirora_ListsTheSupportedVendorOperations()
        {
            var output = DanteDiagnosticsTests.Type("DANTE\nPRIRORA\nOPerations\n..\n..\n");

            Assert.Contains("PRIRORA vendor message operations:", output);
            Assert.Contains("SetParameter", output);
            Assert.Contains("Echo", output);
            Assert.DoesNotContain("Unknown command", output);
        }

        [Fact]
        public void DevicesUnderDantePrirora_OnTheStandInNetwork_ListsNone()
        {
            var output = DanteDiagnosticsTests.Type("DANTE\nPRIRORA\nDevices\n..\n..\n");

            // The table's headings and the line under them, and no device row before the prompt.
            Assert.Matches(@"name\s+device id\s+valid\r?\n-+\s+-+\s+-+\r?\n\r?\n?[^\n]*>DANTE>PRIRORA>", output);
            Assert.DoesNotContain("Unknown command", output);
        }
    }
}
