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
    }
}
