/*
 * Formats timed work records as a table with start, duration and calling-context columns. Print
 * writes the table to the console, and Tabulate returns the same text.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Profiling;

namespace DanteDotNet.Diagnostics
{
    internal sealed class TardyWorkPrinter
    {
        /// <summary>
        /// Built once and shared by Print and Tabulate, so both produce identical column layouts.
        /// </summary>
        private static readonly Tabulator<TimedWorkRecord> tabulator = new Tabulator<TimedWorkRecord>(new ColumnDefinition<TimedWorkRecord>("start", new ColumnDefinition<TimedWorkRecord>.SelectValue(r => r.StartTimeTicks)), new ColumnDefinition<TimedWorkRecord>("duration ms", new ColumnDefinition<TimedWorkRecord>.SelectValue(r => r.DurationTicks)), new ColumnDefinition<TimedWorkRecord>("context", new ColumnDefinition<TimedWorkRecord>.SelectValue(r => r.CallingContext)));

        /// <summary>
        /// Passes false for verbose, just as Tabulate does, so the console output matches the
        /// returned string exactly.
        /// </summary>
        public static void Print(IEnumerable<TimedWorkRecord> records) => Console.WriteLine(tabulator.Tabulate(records, false));
        /// <summary>
        /// Same table as Print, returned as text instead of written to the console.
        /// </summary>
        public static string Tabulate(IEnumerable<TimedWorkRecord> records) => tabulator.Tabulate(records, false);
    }
}
