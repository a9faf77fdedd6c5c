/*
 * Exposes a DiagSummaryThread console command that starts or stops the diagnostic summary thread
 * on the ConMon client held by the command base.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ConditionCollection : Command
    {
        public ConditionCollection()
        {
        }

        public override CmdBase Cmd => new Cmd(@"DiagSummaryThread", @"Start and Stop Diagnostic Summary Thread.",
            ToggleDiagnosticSummaryThread,
            new OptionalArgument(@"shouldRun", @"(True|False) Whether to run the thread."));

        private void ToggleDiagnosticSummaryThread(UserArgumentValues args)
        {
            // Omitting shouldRun starts the thread, exactly as passing True does; only a false
            // value reaches the stop call.
            if (!args.ArgumentIsPresent(@"shouldRun"))
            {
                Client.StartDiagnosticSummaryThread();
                return;
            }

            args.GetBoolValueForArgument(@"shouldRun", out bool shouldRun);

            if (shouldRun)
            {
                Client.StartDiagnosticSummaryThread();
                return;
            }

            Client.StopDiagnosticSummaryThread();
        }
    }
}
