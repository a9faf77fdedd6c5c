/*
 * Provides the PROFiler command, which reads the ConMon client profiler's TardyWork records and
 * passes them to StreamQueue.JoinPane.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.DanteDotNet.Profiling;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics
{
	internal sealed class ProfilerCommand :
		Command
	{
		#region Self Initializing

		public ProfilerCommand()
		{
		}

		#endregion

		#region Command

		public override CmdBase Cmd => new Cmd("PROFiler", "Prints tardy ConMon client activity.", PrintTardyWork);

		private void PrintTardyWork(UserArgumentValues args)
		{
			// The records are read afresh on each invocation, so every run works on the array
			// returned at that moment.
			TimedWorkRecord[] tardyWork = DanteAPI.ConMonClient.Profiler.TardyWork;
			StreamQueue.JoinPane(tardyWork);
		}
		#endregion
	}
}
