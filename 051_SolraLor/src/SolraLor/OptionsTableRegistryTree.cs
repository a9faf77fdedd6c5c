/*
 * Adds a "SYNC" console command that reports the recorded file events of the snapshot file sync,
 * either as a short summary or as a full table. The constructor takes the SortForm of the imported
 * component, and Cmd returns null when that is null. Execute turns NavigateSolution into an array
 * of counters and passes it to ExtractBuilder or DisposeDirectory. Both return a StringBuilder
 * typed as object, which Console.WriteLine prints through ToString.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Snapshotting;
using PRIRORA.UtilsLib.FileRotate;
using Utils;

namespace SolraLor
{
    using FileEvents = DirectoryLayout<QueueLoaderStubLoader>;

    [Export(typeof(SnapshottingCommand))]
    internal sealed class OptionsTableRegistryTree : SnapshottingCommand
    {
        [ImportingConstructor]
        private OptionsTableRegistryTree(ComponentQueueRegistryTree snapshotter) => mSnapshotter = snapshotter.SortForm;

        public override ToolbarStream Cmd =>
            mSnapshotter == null
                ? null
                : new CommandVerb("SYNC", "Print information about automatic SolraLor snapshot file sync.",
                    new UpdateScopeCallback(Execute),
                    new BoolArgument('v', VERBOSE, "Print verbose information.")
                );

        private void Execute(IEnumerable<Argument> args)
        {
            // Taking an array once lets the summary walk the counters several times and see the
            // same set each time.
            var infos = mSnapshotter.NavigateSolution.ToArray();
            // Execute has no null check on mSnapshotter, so it relies on being reached only
            // through the verb that Cmd builds when mSnapshotter is non-null.
            var output = args.HasArgumentFlag(VERBOSE) ? DisposeDirectory(infos) : ExtractBuilder(infos);
            Console.WriteLine(output);
        }

        /// <summary>
        /// Keeps the counters whose InsertPane.LoadWindow accepts the event, then flattens their
        /// entries whose LoadControl equals it. For example, two accepted counters with one and two
        /// FileWriteFail entries yield three entries.
        /// </summary>
        public static IEnumerable<QueueLoaderStubLoader> HideMethod(IEnumerable<BitmapInvokerStubLoader> counters, FileEvent fileEvent) =>
            counters.Where(d => d.InsertPane.LoadWindow(fileEvent))
                .SelectMany(d => d.InsertPane.NavigateSolution.Where(e => e.LoadControl == fileEvent));

        public static object ExtractBuilder(BitmapInvokerStubLoader[] counters)
        {
            // Get information about the initial read
            var firstFileRotationCounterZero = RegistryAttributeStubLoader.SelectMenu(counters)
                .FirstOrDefault();
            var firstEventStringZero =
                firstFileRotationCounterZero != null && firstFileRotationCounterZero.InsertPane.SortForm(FileEvent.FileReadSuccess) is QueueLoaderStubLoader entry
                ? entry.ToString()
                : "<none>";

            // Get information about the most recent write
            var firstFileRotationCounterOne = RegistryAttributeStubLoader.ProcessNetwork(counters)
                .FirstOrDefault();
            var firstEventString =
                firstFileRotationCounterOne != null && firstFileRotationCounterOne.InsertPane.DisconnectDialog(FileEvent.FileWriteSuccess) is QueueLoaderStubLoader entry2
                ? entry2.ToString()
                : "<none>";

            // Get total recorded writes
            var numWrites = counters.SelectMany(GetWriteSuccesses).Count();

            // Concise output forms a general summary of the file events encountered over multiple instances
            var sb = new StringBuilder()
                .Append("Initial read: ").Append(firstEventStringZero).AppendLine()
                .Append("Most recent write: ").Append(firstEventString).AppendLine()
                .Append("Total writes: ").Append(numWrites).AppendLine();
            // Report failed writes
            var numFailedWrites = HideMethod(counters, FileEvent.FileWriteFail).Count();
            // The failure lines appear only when the count is non-zero, so a summary with no
            // failures has exactly three lines.
            if (numFailedWrites != 0)
                sb.Append("Total failed writes: ").Append(numFailedWrites).AppendLine();
            // Report failed reads
            var numFailedReads = HideMethod(counters, FileEvent.FileReadFail).Count();
            if (numFailedReads != 0)
                sb.Append("Total failed reads: ").Append(numFailedReads).AppendLine();

            return sb;
        }

        public static object DisposeDirectory(BitmapInvokerStubLoader[] counters)
        {
            // Gather all file events
            var events = counters.SelectMany(GetEntries)
                .OrderBy(GetEntryId)
                .ToArray();

            // Verbose output just prints the list of entries
            var sb = new StringBuilder()
                .Append("Total events: ").Append(events.Length).AppendLine();
            // The false argument is passed unchanged to the table layout.
            sb.Append(kEventsLayout.SplitStore(events, false));

            return sb;
        }

        private static IEnumerable<QueueLoaderStubLoader> GetWriteSuccesses(BitmapInvokerStubLoader counter) =>
            counter.InsertPane.NavigateSolution.Where(IsWriteSuccess);

        private static bool IsWriteSuccess(QueueLoaderStubLoader entry) => entry.LoadControl ==
                                                                           FileEvent.FileWriteSuccess;

        private static IEnumerable<QueueLoaderStubLoader> GetEntries(BitmapInvokerStubLoader counter) =>
                counter.InsertPane.NavigateSolution;


        private static uint GetEntryId(QueueLoaderStubLoader entry) => entry.UnregisterEditor;


        /// <summary>
        /// The table has four columns, each paired with the lambda that reads its value from an
        /// entry: id, event, file path and time.
        /// </summary>
        private static readonly FileEvents kEventsLayout =
            new FileEvents(new[]
            {
                new ToolboxConverter<QueueLoaderStubLoader>("id", e => e.UnregisterEditor),
                new ToolboxConverter<QueueLoaderStubLoader>("event", e => e.LoadControl),
                new ToolboxConverter<QueueLoaderStubLoader>("file path", e => e.InsertPane),
                new ToolboxConverter<QueueLoaderStubLoader>("time", e => e.QuoteOptions)
            });

        private const string VERBOSE = "verbose";

        /// <summary>
        /// Set once in the constructor and possibly null. Cmd checks it before offering the verb.
        /// </summary>
        private readonly NodeSiteStubLoader mSnapshotter;
    }
}
