/*
 * Provides the DiagSummaryThread command, which starts or stops the ConMon client's diagnostic
 * summary thread depending on an optional boolean argument.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics
{
	internal sealed class DiagSummaryThreadCommand :
		Command
	{
		#region Self Initializing

		public DiagSummaryThreadCommand()
		{
		}

		#endregion

		#region Command

		public override CmdBase Cmd => 
			new Cmd("DiagSummaryThread", "Start and Stop Diagnostic Summary Thread.",
			RunDiagSummaryThread,
			new OptionalArgument("shouldRun", "(True|False) Whether to run the thread."));

		private void RunDiagSummaryThread(UserArgumentValues args)
		{
			// Omitting shouldRun is treated the same as shouldRun=True, so a bare
			// DiagSummaryThread starts the thread.
			if (!args.ArgumentIsPresent("shouldRun"))
			{
				DanteAPI.ConMonClient.StartDiagnosticSummaryThread();
				return;
			}

			args.GetBoolValueForArgument("shouldRun", out bool shouldRun);

			if (shouldRun)
			{
				DanteAPI.ConMonClient.StartDiagnosticSummaryThread();
			}
			else
			{
				DanteAPI.ConMonClient.StopDiagnosticSummaryThread();
			}
		}
		#endregion
	}
}
