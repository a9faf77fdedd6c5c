using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using NetworkIO.Tests.Programs;
using Xunit;

namespace NetworkIO.Tests.NetworkIOController
{
    /// <summary>The Controller's start (ControllerStartTests.Controller) meters the placed devices.</summary>
    [Collection("Programs")]
    public class ControllerMeteringStartTests
    {
        /// <summary>
        /// A metering message from the placed A16.D16 with its first analogue input clipped: that input's meter
        /// slot takes the level and its SignalOverload reads True on the console.
        /// </summary>
        [Fact]
        public void AClippedInputOfAPlacedDevicesMeteringReachesItsMeterSlotAndSignalOverload()
        {
            var controller = ProgramDomain.Create<ControllerStartTests.Controller>("NetworkIOController", "062_NetworkIOController");
            controller.ForgetStoredUserValues();
            string failure = controller.Start();
            Assert.True(failure == null, failure + controller.Output);
            // The console is stopped however the test ends, so that the next start in this process can listen on its port.
            try
            {
                using (var client = ProgramDomain.Connect(2451))
                {
                    const string line = "dante iodevice d0 param -d Analogue -s Input -n 1 -p ";
                    string meterSlot = null;
                    Match slot = null;
                    Assert.True(SpinWait.SpinUntil(() => (slot = Regex.Match(meterSlot = ProgramDomain.Type(client, line + "MeterSlot", "Controller>"), @"MeterSlot +([1-9]\d*)")).Success, 20000), meterSlot + controller.Output);

                    var txPeaks = Enumerable.Repeat((byte)40, 16).ToArray();
                    txPeaks[0] = 0;
                    controller.SendMetering("a16d16-one", txPeaks, Enumerable.Repeat((byte)40, 16).ToArray());
                    Assert.True(SpinWait.SpinUntil(() => controller.MeterLevel(int.Parse(slot.Groups[1].Value)) == 0, 5000));
                    Assert.Matches("SignalOverload +True", ProgramDomain.Type(client, line + "SignalOverload", "True"));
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
