using PRIRORA.TalbeVik.HardwareMonitorLib;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.TalbeVik
{
    /// <summary>
    /// The HwMon level, registered by the hardware monitor's Init and run on typed input.
    /// </summary>
    [Collection("Console")]
    public class HwMonLevelTests
    {
        [Fact]
        public void ShowSensorsReportsTheSensorsTheHardwareHas()
        {
            Singleton<HardwareMonitor>.Instance.Init();

            string output = TalbeVikLevelTests.Type("HwMon ShowSensors\n");

            // The OpenHardwareMonitor stand-in has no hardware, so no sensor is found.
            Assert.Contains("Cannot find any sensors", output);
        }
    }
}
