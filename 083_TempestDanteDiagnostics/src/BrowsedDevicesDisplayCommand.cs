using System.Collections.Generic;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;
using DanteFacade;


namespace TempestDante.Diagnostics
{
    /// <summary>
    /// Command to display global index allocations.
    /// </summary>
    class BrowsedDevicesDisplayCommand : IDiagnosticCommandSource
    {
        /// <summary>
        /// Columns of the allocations table.
        /// </summary>
        static readonly Tabulator<IndexAllocation> allocationsTable = new Tabulator<IndexAllocation>(
            new ColumnDefinition<IndexAllocation>("index", idxNameAlloc => idxNameAlloc.Index),
            new ColumnDefinition<IndexAllocation>("device id", idxNameAlloc => idxNameAlloc.DeviceId),
            new ColumnDefinition<IndexAllocation>("name", idxNameAlloc => idxNameAlloc.Name));

        /// <summary>
        /// The command name's capitalised prefix is the abbreviation the shell accepts, here "B",
        /// so it must not clash with other commands on the same level.
        /// </summary>
        public CmdBase CreateCommand() => new Cmd("BrowsingAllocations", "Show global index allocations to browsed devices in the TempestDante environment.",DisplayAllocations);
        
        /// <summary>
        /// Convenience class to capture display parameters.
        /// </summary>
        sealed class IndexAllocation
        {
            /// <summary>
            /// Creates a display instance from an index/device-id pair.
            /// </summary>
            /// <param name="allocation">Index/device-id pair.</param>
            /// <returns>Display instance.</returns>
            public static IndexAllocation FromPair(KeyValuePair<int, DeviceId> allocation) => new IndexAllocation 
            { Index = allocation.Key, DeviceId = allocation.Value };
     

            /// <summary>
            /// Index getter.
            /// </summary>
            public int Index { get; private set; }


            /// <summary>
            /// Device ID getter.
            /// </summary>
            public DeviceId DeviceId { get; private set; }



            /// <summary>
            /// Resolves the device ID to its friendly-name.
            /// </summary>
            public string Name
            {
                get
                {
                    // A null device id would make name resolution throw, so the table shows a
                    // placeholder instead and the rest of the listing still prints.
                    if(DeviceId == null) return "<error>";
                    // Resolution happens when the table reads the column, so the name reflects the
                    // device state at display time, not at allocation time.
                    return DeviceId.ResolveIdToName();
                }
            }
        }



        /// <summary>
        /// Handle display command: write out a list of index allocations.
        /// </summary>
        void DisplayAllocations()
        {
            // The allocator's live dictionary is read directly; the count and the rows are read in
            // separate steps, so they can disagree if browsing changes it meanwhile.
            Dictionary<int, DeviceId> deviceIdsByIndex = BrowsedDeviceIndexAllocator.Instance.DeviceIdsByIndex;
            if (deviceIdsByIndex.Count == 0)
            {
                // Empty allocation map prints a message instead of an empty table with only
                // headers.
                System.Console.WriteLine("No allocations have been made.");
                return;
            }

            System.Console.WriteLine($"Allocated indices (total {deviceIdsByIndex.Count}):");

            // Each index/device-id pair becomes one row; the order is the dictionary's enumeration
            // order, not sorted by index.
            System.Console.WriteLine(allocationsTable.Tabulate(deviceIdsByIndex.Select(IndexAllocation.FromPair), false));
        }
    }
}
