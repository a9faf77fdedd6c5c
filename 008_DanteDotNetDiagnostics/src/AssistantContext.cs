using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using DanteDotNet.ConMon;
using DanteFacade.ConMon;
using DanteFacade;
using DanteDotNet.Profiling;
using PRIRORA.CmdInterp.OutputFormatting;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Work profile utility class.
	/// </summary>
	internal sealed class AssistantContext
	{
		// Construct profile results tabulator
		private static readonly Tabulator<TimedWorkRecord> profileTabulator = new Tabulator<TimedWorkRecord>(
			new ColumnDefinition<TimedWorkRecord>("start", rec => rec.StartTimeTicks),
			new ColumnDefinition<TimedWorkRecord>("duration ms", rec => rec.DurationTicks),
			new ColumnDefinition<TimedWorkRecord>("context", rec => rec.CallingContext));

		/// <summary>
		/// Prints profile data in a formatted manner.
		/// </summary>
		/// <param name="records">The data.</param>
		public static void JoinPlugin(IEnumerable<TimedWorkRecord> records)
		{
			// Prints the same table text that AddWindow returns.
			Console.WriteLine(AssistantContext.profileTabulator.Tabulate(records, false));
		}

		/// <summary>
		/// Returns profile data in a formatted manner.
		/// </summary>
		/// <param name="records">The data.</param>
		public static string AddWindow(IEnumerable<TimedWorkRecord> records)
		{
			// The tabulator is static and shared by both methods, so the column set is fixed once
			// per process.
			return AssistantContext.profileTabulator.Tabulate(records, false);
		}
	}
}
