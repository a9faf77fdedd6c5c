using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using NetworkIO.Tests.Programs;
using Xunit;

namespace NetworkIO.Tests.NetworkIOController
{
    /// <summary>
    /// The Dante status of the devices placed before the Controller's start, as its own start reaches it: the
    /// routing device it opens for each browsed device asks for the device's status over ConMon.
    /// </summary>
    [Collection("Programs")]
    public class ControllerStatusStartTests
    {
        /// <summary>The value a function of the device at the regular last displayed, as ASSigner LFuncs lists it.</summary>
        private static string Displayed(string listing, string function) =>
            Regex.Match(listing, "Name: \"" + function + "\"[^\\n]*\\n(?:[^\\n]*\\n)*?\\s*Last displayed value:\\s*\\n\\s*\\S+ \\d+ ([^\\r\\n]*)").Groups[1].Value;

        /// <summary>Lists the device's functions until the function displays the value (or 15 s have passed); what it displays.</summary>
        private static string Shown(TcpClient client, int regular, string function, string value)
        {
            string shown = null;
            SpinWait.SpinUntil(() => (shown = Displayed(ProgramDomain.Type(client, $"ASSigner LFuncs -a PerRemoteIODevice -r {regular} -i 0", "Controller>"), function)) == value, 15000);
            return shown;
        }

        /// <summary>
        /// At the first device's regular the assigner shows the address, sample rate, manufacturer and model the
        /// device reports; SETSAMPLERATE changes the device's rate, and the assigner then shows the new one.
        /// </summary>
        [Fact]
        public void TheControllerShowsAPlacedDevicesStatusAndSetsItsSampleRate()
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
                    // The first driver (regular 1, one past its hosting index) is the A16.D16's.
                    Assert.Contains("Device at 0: \"a16d16-one\"", ProgramDomain.Type(client, "dante iodevice d0 name", "Device at 0", 30));
                    string[] status = controller.Status("a16d16-one");
                    Assert.Equal("[" + status[0] + "]", Shown(client, 1, "DeviceIpAddresses", "[" + status[0] + "]"));
                    Assert.Equal("Rate48000", Shown(client, 1, "DeviceSampleRate", "Rate48000"));
                    Assert.Equal(status[1], Shown(client, 1, "DeviceManufacturer", status[1]));
                    Assert.Equal(status[2], Shown(client, 1, "DeviceModel", status[2]));

                    Assert.Contains("Success: Sample rate change request accepted", ProgramDomain.Type(client, "dante routing setsamplerate a16d16-one 96000", "Success"));
                    Assert.True(SpinWait.SpinUntil(() => controller.SampleRate("a16d16-one") == 96000, 5000));
                    Assert.Equal("Rate96000", Shown(client, 1, "DeviceSampleRate", "Rate96000"));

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
