using System.Linq;
using PRIRORA.TempestDante.IODevice;
using Xunit;

namespace NetworkIO.Tests.TempestDanteIODevice
{
    /// <summary>
    /// Each Dante classification, once made, is supported by the one Dante devices host, however
    /// often it is made.
    /// </summary>
    [Collection("Console")]
    public class DanteDevicesHostTests
    {
        private sealed class TestBoxClassification : DanteDeviceClassification
        {
            public TestBoxClassification() : base("Test Dante Box") { }
        }

        [Fact]
        public void AClassificationIsSupportedByTheDanteHostOnce()
        {
            new TestBoxClassification();
            new TestBoxClassification();

            Assert.Single(DanteDevicesHost.Instance.SupportedClassifications, c => c.Name == "Test Dante Box");
            Assert.True(DanteDevicesHost.Instance.GenerateHostingIndex(out ushort index));
            Assert.Equal(0, index);
        }
    }
}
