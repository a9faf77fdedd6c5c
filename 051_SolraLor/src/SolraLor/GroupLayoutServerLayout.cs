/*
 * Provides a "SYNC" console command that reports statistics for snapshot file sync. The statistics
 * come from a table taken from CommandStreamServerLayout at construction; if that table is null,
 * Cmd returns null instead of a command. The output is either a summary from NavigateDialog (first
 * read, latest write, write and failure counts) or, with -v, a table from CopyEmulator listing
 * every event ordered by PrintStub. The static helpers take ProcessOptionsServerLayout entries,
 * each of which exposes its events through DisconnectAspect.QuoteReference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;

using Utils;
using PRIRORA.UtilsLib.FileRotate;
using PRIRORA.SolraLor.Diagnostics.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Snapshot sync management console commands.
    /// </summary>
    [Export(typeof(SnapshottingCommand))]
    internal sealed class GroupLayoutServerLayout : SnapshottingCommand
    {
        #region Construction

        /// <summary>
        /// Keeps only the DisableWindow member of the injected table, which can be null.
        /// </summary>
        [ImportingConstructor]
        private GroupLayoutServerLayout(CommandStreamServerLayout snapSyncStatsTable)
        {
            snapSyncStats = snapSyncStatsTable.DisableWindow;
        }

        #endregion

        #region SnapshottingCommand

        /// <summary>
        /// Command object to pass to command interpreter.
        /// </summary>
        public override CmdBase Cmd
        {
            get
            {
                // With no statistics source, no command object is produced.
                if (snapSyncStats == null)
                    return null;

                return new Cmd("SYNC", "Print information about automatic SolraLor snapshot file sync.", PrintSyncInfo,
                    new SwitchArgument('v', verboseArg, "Print verbose information.")
                );
            }
        }

        private void PrintSyncInfo(UserArgumentValues args)
        {
            // Copied once into an array so that both formatters work over the same fixed set of
            // entries.
            var snapSyncStatsArray = snapSyncStats.GenerateDockingPane.ToArray();

            // The verbose switch selects the full event table; otherwise the summary is printed.
            var str = args.ArgumentIsPresent(verboseArg) ? CopyEmulator(snapSyncStatsArray) : NavigateDialog(snapSyncStatsArray);

            // Both formatters return a StringBuilder typed as object, and WriteLine prints its
            // ToString text.
            Console.WriteLine(str);
        }

        public static object NavigateDialog(ProcessOptionsServerLayout[] snapSyncStatsTable)
        {

            var firstReadEvent = AddinDesignerServerLayout.EditDrive(snapSyncStatsTable).FirstOrDefault();
            var appInitialized = "<none>";
            if (firstReadEvent != null)
            {
                var t = firstReadEvent.DisconnectAspect.DisableWindow(FileEvent.Read);
                if (t != null)
                    appInitialized = t.ToString();
            }

            var lastWriteEvent = AddinDesignerServerLayout.UpdateDisk(snapSyncStatsTable).FirstOrDefault();
            var io_device = "<none>";
            if (lastWriteEvent != null)
            {
                var t = lastWriteEvent.DisconnectAspect.GenerateDockingPane(FileEvent.Write);
                if (t != null)
                    io_device = t.ToString();
            }

            // Counts only FileEvent.Write events across all entries. Failed writes have their own
            // value and are counted separately below.
            var wrtieCount = snapSyncStatsTable.SelectMany(GetWriteEvents).Count();

            var so = new StringBuilder().Append("Initial read: ").Append(appInitialized).AppendLine()
                .Append("Most recent write: ").Append(io_device).AppendLine()
                .Append("Total writes: ").Append(wrtieCount).AppendLine();

            var failedWrites = GroupLayoutServerLayout.CheckMenuItem(snapSyncStatsTable, FileEvent.FailedWrite).Count();
            // Failure lines are printed only when the count is nonzero; for example, zero failed
            // reads omits that line entirely.
            if (failedWrites > 0)
                so.Append("Total failed writes: ").Append(failedWrites).AppendLine();

            var failedReads = GroupLayoutServerLayout.CheckMenuItem(snapSyncStatsTable, FileEvent.FailedRead).Count();
            if (failedReads > 0)
                so.Append("Total failed reads: ").Append(failedReads).AppendLine();

            // Returned unconverted as a StringBuilder.
            return so;
        }

        public static object CopyEmulator(ProcessOptionsServerLayout[] snapSyncStatsTable)
        {
            // Flattens the events of every entry into one list sorted by PrintStub, so the table
            // reads in that order.
            var snapSyncEvents = snapSyncStatsTable.SelectMany(GetEvents).OrderBy(x => x.PrintStub).ToArray();

            var strBuilder = new StringBuilder().Append("Total events: ").Append(snapSyncEvents.Length)
                .AppendLine();
            strBuilder.Append(eventTable.Tabulate(snapSyncEvents));

            return strBuilder;
        }

        public static IEnumerable<ClientTreeServerLayout> CheckMenuItem(IEnumerable<ProcessOptionsServerLayout> snapSyncStatsTable, FileEvent classification)
        {
            // First keeps entries whose DisconnectAspect.ExitActivator accepts the classification.
            // It then takes from those only the events whose QuoteReference equals it.
            return snapSyncStatsTable.Where(x => x.DisconnectAspect.ExitActivator(classification))
                .SelectMany(x => x.DisconnectAspect.QuoteReference.Where(y => y.QuoteReference == classification));
        }

        /// <summary>
        /// Used as a method group in NavigateDialog's SelectMany.
        /// </summary>
        private static IEnumerable<ClientTreeServerLayout> GetWriteEvents(ProcessOptionsServerLayout pr)
        {
            return pr.DisconnectAspect.QuoteReference.Where(events => events.QuoteReference == FileEvent.Write);
        }

        /// <summary>
        /// Used as a method group in CopyEmulator's SelectMany.
        /// </summary>
        private static IEnumerable<ClientTreeServerLayout> GetEvents(ProcessOptionsServerLayout t)
        {
            return t.DisconnectAspect.QuoteReference;
        }

        private const string verboseArg = "verbose";
        private readonly Utils.ViewDictionaryServerLayout snapSyncStats;
        /// <summary>
        /// Shared column layout for the verbose table: id, event, file path and time.
        /// </summary>
        private static readonly Tabulator<ClientTreeServerLayout> eventTable = new Tabulator<ClientTreeServerLayout>(
                new ColumnDefinition<ClientTreeServerLayout>("id", changeID => changeID.PrintStub),
                new ColumnDefinition<ClientTreeServerLayout>("event", changeEvent => changeEvent.QuoteReference),
                new ColumnDefinition<ClientTreeServerLayout>("file path", changeFilePath => changeFilePath.DisconnectAspect),
                new ColumnDefinition<ClientTreeServerLayout>("time", changeTime => changeTime.UncheckMethod)
            );
        #endregion
    }
}
