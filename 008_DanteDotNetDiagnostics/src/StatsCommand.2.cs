/*
 * Prints routing request statistics for one existing device by calling its Stats method.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class StatsCommand : Command
    {
        public StatsCommand() {}

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "STats",
                    "routing request stats",
                    PrintStats,
                    CommonDiagnostics.MandatoryDeviceNameArg);
            }
        }

        private void PrintStats(UserArgumentValues args)
        {
            RoutingDevice device = GetExistingDeviceFromArg(args);

            // The null-conditional call skips a device the lookup couldn't find, so a missing name
            // produces no output from this method.
            device?.Stats();
        }
    }
}
