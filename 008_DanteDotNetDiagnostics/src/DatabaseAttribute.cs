/*
 * Shows ConMon client activity that the profiler recorded as tardy, in two ways. The PROFiler
 * command hands the profiler's current tardy records to AssistantContext.JoinPlugin. Once a client
 * becomes available, every client state change also traces the records as a warning. On a state
 * change, HandleClientStateChanged calls TraceTardyClientWork. That method reads the records and
 * then formats and traces them on a thread-pool task.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.DanteDotNet.Profiling;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics {
    internal sealed class DatabaseAttribute : Command {
        #region Construction and Destruction

        public DatabaseAttribute() {
        }

        #endregion // Construction and Destruction

        public override CmdBase Cmd => new Cmd("PROFiler", "Prints tardy ConMon client activity.",
                                           PrintTardyWork);

        /// <summary>
        /// The arguments are not read, and the records passed are whatever the profiler holds when
        /// the command runs.
        /// </summary>
        private void PrintTardyWork(UserArgumentValues args) {
            AssistantContext.JoinPlugin(Client.Profiler.TardyWork);
        }

        protected override void HandleClientAvailable() {
            base.HandleClientAvailable();
            // The subscription is made only after the base handler runs. From then on, every state
            // change starts a trace of tardy work.
            Client.StateChanged += HandleClientStateChanged;
        }

        private void TraceTardyClientWork() {
            Profiler profiler = Client.Profiler;
            // Returning here when there is no profiler or no record means no task is queued and no
            // empty warning is written.
            if (profiler == null)
                return;

            TimedWorkRecord[] tardyWork = profiler.TardyWork;
            if (tardyWork.Length == 0)
                return;

            // The task works on the array that was read above, so records the profiler adds after
            // this point are not part of this trace.
            Task.Run(() => {
                         // Task delegate, so need to catch
                         try {
                             // The debug name marks the pool thread while it formats the records.
                             // The finally block clears it, so the thread does not keep the name
                             // after the task ends.
                             ThreadManager.AddAndSetDebugName(
                                 "DanteDotNet.Diagnostics.ConMon.ProfilerCommand.TraceTardyClientWork");

                             string visualText = AssistantContext.AddWindow (tardyWork);

                             Client.Trace.TraceEvent (TraceEventType.Warning, 0,
                                                                "{0} has {1} records of tardy work:\n{2}",
                                                                Client.Name,
                                                                tardyWork.Length,
                                                                visualText);
                         } catch (Exception ex) {
                             Client.Trace.TraceEvent (TraceEventType.Error, 0,
                                                                "TraceTardyClientWork: Exception: {0}", ex);
                             // Rethrows only when the process is set to end on unhandled
                             // exceptions. Otherwise the error stays as a trace entry.
                             if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                                 throw;
                         } finally {
                             ThreadManager.ClearDebugName();
                         }
                     });
        }

        private void HandleClientStateChanged(object sender, EventArgs e) {
            TraceTardyClientWork();
        }
    }
}
