using System.Text.RegularExpressions;
using System.Threading;
using NetworkIO.Tests.Programs;
using Xunit;

namespace NetworkIO.Tests.NetworkIOController
{
    /// <summary>
    /// The Controller's DANTE Routing level on the stand-in network, from the Controller's own start with an
    /// A16.D16 (16 transmit, 16 receive channels) and an SB 32.24 (32, 24) placed before it.
    /// </summary>
    [Collection("Programs")]
    public class ControllerRoutingStartTests
    {
        /// <summary>
        /// OPENRemote opens both placed devices, which Devices lists with their channels; PING is answered;
        /// SUBscribe sets an SB 32.24 receive channel's subscription to an A16.D16 transmit channel and clears
        /// it without one; RANGESUBscribe does so for a range; an unknown device is refused; RENAME renames the
        /// A16.D16, which the browse then shows under its new name.
        /// </summary>
        [Fact]
        public void TheRoutingCommandsOpenPingSubscribeAndRenameThePlacedDevices()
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
                    // The browse opens each device from the start, and OPENRemote then prints that connection's state as it
                    // stands, so it is typed again until the connection has become active.
                    Assert.Contains("Connection to \"a16d16-one\" is now in state: Active.", ProgramDomain.Type(client, "dante routing openremote a16d16-one", "is now in state: Active", 15));
                    Assert.Contains("Connection to \"sb3224-two\" is now in state: Active.", ProgramDomain.Type(client, "dante routing openremote sb3224-two", "is now in state: Active", 15));
                    string devices = ProgramDomain.Type(client, "dante routing devices", "sb3224-two");
                    Assert.Matches("a16d16-one +Active .*16 +16", devices);
                    Assert.Matches("sb3224-two +Active .*32 +24", devices);
                    Assert.Contains("Ping reply from a16d16-one", ProgramDomain.Type(client, "dante routing ping a16d16-one", "Ping reply"));

                    // The first receive channel of the SB 32.24 takes the A16.D16's third transmit channel, then none.
                    Assert.Contains("Configured a16d16-one\\@03 -> sb3224-two\\@01", ProgramDomain.Type(client, "dante routing subscribe sb3224-two 0 a16d16-one 2", "Configured"));
                    Assert.Matches("sb3224-two.RX.01 +03@a16d16-one", ProgramDomain.Type(client, "dante routing devices -r sb3224", "03@a16d16-one"));
                    Assert.Contains("Configured NULL -> sb3224-two\\@01", ProgramDomain.Type(client, "dante routing subscribe sb3224-two 0", "Configured"));
                    string channels = null;
                    Assert.True(SpinWait.SpinUntil(() => !(channels = ProgramDomain.Type(client, "dante routing devices -r sb3224", "RX.24")).Contains("@a16d16-one"), 5000), channels);

                    // Receive channels 3 to 5 take transmit channels 6 to 8, then none.
                    Assert.Contains("Subscribing 3 RX channels one-to-one", ProgramDomain.Type(client, "dante routing rangesubscribe sb3224-two 2 3 -d a16d16-one -s 5 -c 3", "Subscribing"));
                    channels = ProgramDomain.Type(client, "dante routing devices -r sb3224", "08@a16d16-one");
                    Assert.Matches("RX.03 +06@a16d16-one", channels);
                    Assert.Matches("RX.05 +08@a16d16-one", channels);
                    Assert.DoesNotMatch("RX.0[126] +[0-9]+@", channels);
                    Assert.Contains("Unsubscribing 3 channels at sb3224-two.", ProgramDomain.Type(client, "dante routing rangesubscribe sb3224-two 2 3", "Unsubscribing"));
                    Assert.True(SpinWait.SpinUntil(() => !(channels = ProgramDomain.Type(client, "dante routing devices -r sb3224", "RX.24")).Contains("@a16d16-one"), 5000), channels);

                    // Typed once: the open waits 3 s for a device that never resolves.
                    ProgramDomain.Send(client, "dante routing openremote no-such-device");
                    Assert.Contains("Failed to open connection to \"no-such-device\".", ProgramDomain.Type(client, "", "Failed to open", 10));

                    Assert.Contains("Requested rename of \"a16d16-one\" to \"a16d16-new\".", ProgramDomain.Type(client, "dante routing rename a16d16-one a16d16-new", "Requested rename"));
                    // Typed again once the new name shows: a table typed before the rename was carried out holds the old one.
                    ProgramDomain.Type(client, "dante browsing devices", "a16d16-new  PRIRORA");
                    string browsed = ProgramDomain.Type(client, "dante browsing devices", "a16d16-new  PRIRORA");
                    Assert.Matches("a16d16-new +PRIRORA", browsed);
                    Assert.DoesNotMatch("a16d16-one +PRIRORA", browsed);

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
