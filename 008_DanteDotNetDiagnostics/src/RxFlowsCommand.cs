using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Implements a diagnostic to print the state of the flows being received by a device.
    /// </summary>
    internal sealed class RxFlowsCommand : PRIRORA.DanteDotNet.Diagnostics.Routing.Command
    {
        public RxFlowsCommand()
            : base() { }

        public override Cmd Cmd
            => new Cmd("RxFlows", "Prints information about the RX flows to a device.",
                       Execute, CommonDiagnostics.MandatoryDeviceNameArg);

        private void Execute(UserArgumentValues args)
        {
            // A device that cannot be found ends the command silently here; the trace is requested
            // only when it exists.
            GetExistingDeviceFromArg(args)?.RequestTraceRxFlows();
        }
    }
}
