/*
 * Implements STats, which looks up an open device from the mandatory name argument and calls its
 * Stats method.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Describes the stats command.
    /// </summary>
    internal sealed class RoutingStatsCommand : Command
    {
        /// <inheritdoc />
        public override Cmd Cmd => new Cmd("STats", "routing request stats", Execute, CommonDiagnostics.MandatoryDeviceNameArg);

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice? device = GetExistingDeviceFromArg(args);

            // The null-conditional call makes an unknown device a no-op here.
            device?.Stats();
        }
    }
}
