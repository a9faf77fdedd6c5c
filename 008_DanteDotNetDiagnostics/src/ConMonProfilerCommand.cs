/*
 * Adds a PROFiler console command that prints the ConMon client profiler's tardy-work records
 * through TardyWorkPrinter. A second, private method writes the same records to the client's trace
 * source instead of the console. It does the tabulating on a background task, so the caller does
 * not wait for the table to be built.
 */
using System;
using System.Threading.Tasks;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.UtilsLib;
using DanteFacade.Browsing;
using static PRIRORA.DanteDotNet.DanteAPI;

namespace DanteDotNet.Diagnostics
{
    sealed class ConMonProfilerCommand : Command
    {
        public ConMonProfilerCommand() { }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd( "PROFiler", "Prints tardy ConMon client activity.", PrintTardyWork);
            }
        }

        private void PrintTardyWork(UserArgumentValues args)
        {
             // Reads ConMonClient.Profiler directly and passes its TardyWork to the printer, with
             // no check for a null profiler.
             TardyWorkPrinter.Print(ConMonClient.Profiler.TardyWork);
        }

        /// <summary>
        /// Returns early when there is no profiler or when there are no tardy records. Otherwise it
        /// tabulates the records on a pool thread and traces them as a single warning that includes
        /// the client name and the record count.
        /// </summary>
        private void TraceTardyClientWork()
        {
            var profiler = ConMonClient.Profiler;
            if (profiler == null) return;
            var tardyWork = profiler.TardyWork;
            // The records are captured here, before the task starts, so the task reports this same
            // snapshot of records.
            if (tardyWork.Length == 0) return;

            Task.Run(() =>
            {
                try
                {
                    ThreadManager.AddAndSetDebugName(
                        "DanteDotNet.Diagnostics.ConMon.ProfilerCommand.TraceTardyClientWork" );

                    string s = TardyWorkPrinter.Tabulate( tardyWork );
                    ConMonClient.Trace.TraceEvent( System.Diagnostics.TraceEventType.Warning, 0 ,
                        "{0} has {1} records of tardy work:\n{2}" , ConMonClient.Name , tardyWork.Length , s );
                }
                catch (Exception ex)
                {
                    ConMonClient.Trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0,
                        "TraceTardyClientWork: Exception: {0}", ex );
                    // The exception is rethrown only when unhandled exceptions are set to
                    // terminate the process; otherwise it is logged and swallowed.
                    if ( ProcessUtil.UnhandledExceptionsTerminateProcess ) throw;
                }
                finally
                {
                    // Runs in finally, so the debug name is cleared on the pooled thread even when
                    // tabulating throws.
                    ThreadManager.ClearDebugName();
                }
            });
        }
    }
}
