/*
 * Starts or stops the ConMon client's diagnostic summary thread from a "DiagSummaryThread" command
 * with one optional true/false argument. Leaving the argument out counts as a request to start.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;

using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

using PRIRORA.UtilsLib;

using Command = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ConMonDiagSummaryThreadCommand : Command
    {
        #region Command

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                        "DiagSummaryThread"
                      , "Start and Stop Diagnostic Summary Thread."
                      , RunCommand
                      , new OptionalArgument("shouldRun", "(True|False) Whether to run the thread.")
                  );
            }
        }

        #endregion Command

        #region helper routines
        /// <summary>
        /// With no shouldRun the thread is started. When shouldRun is present, its parsed value
        /// picks start for True or stop for False, so "shouldRun False" is the only way this
        /// command stops the thread.
        /// </summary>
        void RunCommand(UserArgumentValues args)
        {
            if (!args.ArgumentIsPresent("shouldRun"))
            { DanteAPI.ConMonClient.StartDiagnosticSummaryThread();  }
            else
            {
                bool shouldRun;
                args.GetBoolValueForArgument("shouldRun", out shouldRun);
                if (shouldRun)
                { DanteAPI.ConMonClient.StartDiagnosticSummaryThread(); }
                else
                { DanteAPI.ConMonClient.StopDiagnosticSummaryThread(); }
            }
        }
        #endregion helper routines
    }
}
