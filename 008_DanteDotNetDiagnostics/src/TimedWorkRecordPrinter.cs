/*
 * Formats timing records as a three-column table of start, duration and calling context. Print
 * writes the table to the console, and ToTable returns the same text.
 */
using System;
using System.Collections.Generic;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Profiling;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using DanteFacade.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class TimedWorkRecordPrinter
    {
        private static readonly Tabulator<TimedWorkRecord> Tabulator =
            new Tabulator<TimedWorkRecord>(new ColumnDefinition<TimedWorkRecord>[]
                {
                    new ColumnDefinition<TimedWorkRecord>("start", record => record.StartTimeTicks),
                    new ColumnDefinition<TimedWorkRecord>("duration ms",
                        record => record.DurationTicks),
                    new ColumnDefinition<TimedWorkRecord>("context", record => record.CallingContext)
                });

        public static void Print(IEnumerable<TimedWorkRecord> timingRecords)
        {
            Console.WriteLine(Tabulator.Tabulate(timingRecords, false));
        }

        public static string ToTable(IEnumerable<TimedWorkRecord> timingRecords)
        {
            // Uses the same non-verbose setting as Print, so both produce the same text.
            return Tabulator.Tabulate(timingRecords, false);
        }
    }
}
