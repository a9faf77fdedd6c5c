/*
 * Prints console diagnostics for routing devices. The first class turns each device's
 * per-component and per-channel counters into tables, and adds them into running totals that it
 * prints once more at the end when several devices were given. It can also reset those counters
 * after printing. The second class prints one row per device, with a column for each known status
 * handler type showing whether status arrived and how many queries were made. Both build column
 * definitions up front and hand whole collections to a Tabulator, which formats them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceComponentId = DanteFacade.Routing.DeviceComponentId;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    /// <summary>Displays device property refresh statistics.</summary>
    internal static class ProcessResolver
    {
        /// <summary>Tabulates the component metadata.</summary>
        private static readonly Tabulator<ComponentStatistics> componentTable = new Tabulator<ComponentStatistics>(
            new ColumnDefinition<ComponentStatistics>("component", d => d.ComponentName),
            new ColumnDefinition<ComponentStatistics>("refresh", d => d.RefreshCount),
            new ColumnDefinition<ComponentStatistics>("still stale", d => d.StillStaleCount),
            new ColumnDefinition<ComponentStatistics>("marked stale", d => d.MarkedStaleCount),
            new ColumnDefinition<ComponentStatistics>("updated", d => d.UpdatedCount)
            );
        /// <summary>Tabulates the Rx Channels metadata.</summary>
        private static readonly Tabulator<DanteFacade.Routing.RxChannel> rxChannelTable = new Tabulator<DanteFacade.Routing.RxChannel>(
            new ColumnDefinition<DanteFacade.Routing.RxChannel>("channel", an => an.DebugName),
            new ColumnDefinition<DanteFacade.Routing.RxChannel>("marked stale", an => an.MarkedStaleCount),
            new ColumnDefinition<DanteFacade.Routing.RxChannel>("refreshed", an => an.RefreshPropertiesCount),
            new ColumnDefinition<DanteFacade.Routing.RxChannel>("found stale", an => an.FoundStaleCount)
            );

        /// <summary>Tabulates the Tx Channels metadata.</summary>
        private static readonly Tabulator<DanteFacade.Routing.TxChannel> txChannelTable = new Tabulator<DanteFacade.Routing.TxChannel>(
            new ColumnDefinition<DanteFacade.Routing.TxChannel>("channel", an => an.DebugName),
            new ColumnDefinition<DanteFacade.Routing.TxChannel>("marked stale", an => an.MarkedStaleCount),
            new ColumnDefinition<DanteFacade.Routing.TxChannel>("refreshed", an => an.RefreshPropertiesCount),
            new ColumnDefinition<DanteFacade.Routing.TxChannel>("found stale", an => an.FoundStaleCount)
            );

        /// <summary>Tabulates the channel summary metadata.</summary>
        private static readonly Tabulator<ChannelSummary> summaryTable = new Tabulator<ChannelSummary>(
            new ColumnDefinition<ChannelSummary>("summary", an => an.LabelName),
            new ColumnDefinition<ChannelSummary>("marked stale", an => an.MarkedTotal),
            new ColumnDefinition<ChannelSummary>("refresh", an => an.RefreshTotal),
            new ColumnDefinition<ChannelSummary>("found stale", an => an.FoundStaleTotal)
            );

        /// <summary>Tabulates the component index metadata.</summary>
        private static readonly Tabulator<IndexStatistic> indexTable = new Tabulator<IndexStatistic>(
            new ColumnDefinition<IndexStatistic>("index", an => an.Index),
            new ColumnDefinition<IndexStatistic>("change", an => an.RefreshCount),
            new ColumnDefinition<IndexStatistic>("marked stale", an => an.StaleCount)
            );

        /// <summary>Displays the toggled device property statistics to the Console.</summary>
        /// <param name="devices">The devices.</param>
        /// <param name="showChannels">if set to <c>true</c> the per-channel statistics are shown.</param>
        /// <param name="resetCounts">if set to <c>true</c> the diagnostic counts are reset afterwards.</param>
        public static void PublishXmlFile(IEnumerable<RoutingDevice> devices, bool showChannels, bool resetCounts)
        {
            // Cross-device accumulators start at zero and are filled from each device's per-device
            // summaries below. They are printed only when more than one device is given.
            ChannelSummary rxTotals = new ChannelSummary("Device Rx");
            ChannelSummary txTotals = new ChannelSummary("Device Tx");
            // The array is sized by the number of enum names and indexed by each value cast to
            // int. Each DeviceComponentId value must therefore fall in 0..count-1, or the store
            // throws IndexOutOfRangeException.
            ComponentStatistics[] componentTotals = new ComponentStatistics[Enum.GetNames(typeof(DeviceComponentId)).Length];
            foreach (var enumValue in Enum.GetValues(typeof(DeviceComponentId)))
            {
                componentTotals[(int)enumValue] = new ComponentStatistics(enumValue.ToString());
            }

            // Materializes the sequence once, reusing it when it is already a list. The device
            // loop and the Count check after it then see the same devices, and a lazy source is
            // not enumerated twice.
            IList<RoutingDevice> routingDevices = devices as IList<RoutingDevice> ?? devices.ToList();
            foreach (RoutingDevice device in routingDevices)
            {
                Console.WriteLine($"Statistics for device : {device.DebugName}");
                // Fresh per-device rows, built the same way as componentTotals so that the same
                // int index addresses the same component in both arrays.
                ComponentStatistics[] componentStatistics = new ComponentStatistics[Enum.GetNames(typeof(DeviceComponentId)).Length];
                foreach (var enumValue2 in Enum.GetValues(typeof(DeviceComponentId)))
                {
                    int valueIndex = (int)enumValue2;
                    var deviceComponentId = (DeviceComponentId)enumValue2;
                    // Each row is filled from four per-component counters on the device. The same
                    // values are added into componentTotals after the index scan.
                    componentStatistics[valueIndex] = new ComponentStatistics(enumValue2.ToString())
                    {
                        RefreshCount = device.ComponentRefreshCount(deviceComponentId),
                        StillStaleCount = device.ComponentStillStaleCount(deviceComponentId),
                        MarkedStaleCount = device.MarkedComponentStaleCount(deviceComponentId),
                        UpdatedCount = device.UpdateComponentCount(deviceComponentId)
                    };
                    // Scans every index from 0 to MaxComponentIndex - 1. When MaxComponentIndex is
                    // 0, no index rows are produced.
                    for (uint componentIndex = 0; componentIndex < device.MaxComponentIndex; ++componentIndex)
                    {
                        uint indexRefreshCount = device.ComponentIndexRefreshCount(deviceComponentId, componentIndex);
                        uint indexStaleCount = device.MarkedComponentIndexStaleCount(deviceComponentId, componentIndex);
                        // Only indices with activity are kept. For example, index 5 with refresh 0
                        // and stale 2 gets a row, while an index with both counts at 0 is skipped.
                        // This keeps the per-index tables short.
                        if (indexRefreshCount > 0U || indexStaleCount > 0U)
                        {
                            componentStatistics[valueIndex].IndexStatistics.Add(new IndexStatistic(componentIndex, indexRefreshCount, indexStaleCount));
                        }
                    }
                    // Accumulates this device's component counters into the cross-device row with
                    // the same index. The sums are plain uint additions.
                    componentTotals[valueIndex].RefreshCount += componentStatistics[valueIndex].RefreshCount;
                    componentTotals[valueIndex].StillStaleCount += componentStatistics[valueIndex].StillStaleCount;
                    componentTotals[valueIndex].MarkedStaleCount += componentStatistics[valueIndex].MarkedStaleCount;
                    componentTotals[valueIndex].UpdatedCount += componentStatistics[valueIndex].UpdatedCount;

                }
                // The component table is always printed. The per-channel tables below depend on
                // showChannels.
                Console.WriteLine(componentTable.Tabulate(componentStatistics, false));
                if (showChannels)
                {
                    // These tables list every Rx and Tx channel of the device with its own
                    // marked-stale, refreshed and found-stale counters.
                    Console.WriteLine(rxChannelTable.Tabulate(device.DeviceRxChannels.AllChannels, false));
                    Console.WriteLine(txChannelTable.Tabulate(device.DeviceTxChannels.AllChannels, false));
                }
                // A per-index table is printed only for components where the index scan above kept
                // at least one row, headed by the component name.
                foreach (var enumValue3 in Enum.GetValues(typeof(DeviceComponentId)))
                {
                    if (componentStatistics[(int)enumValue3].IndexStatistics.Count > 0)
                    {
                        Console.WriteLine($"index change counts for {enumValue3}");
                        Console.WriteLine(indexTable.Tabulate(componentStatistics[(int)enumValue3].IndexStatistics, false));
                    }
                }

                // Sums the counters of all Rx channels into one "Device Rx" row. It is printed
                // whether or not showChannels is set, then added into rxTotals.
                ChannelSummary summaryDisplay = new ChannelSummary("Device Rx");
                foreach (RxChannel channel in device.DeviceRxChannels.AllChannels)
                {
                    summaryDisplay.MarkedTotal += channel.MarkedStaleCount;
                    summaryDisplay.RefreshTotal += channel.RefreshPropertiesCount;
                    summaryDisplay.FoundStaleTotal += channel.FoundStaleCount;
                }
                rxTotals.MarkedTotal += summaryDisplay.MarkedTotal;
                rxTotals.RefreshTotal += summaryDisplay.RefreshTotal;
                rxTotals.FoundStaleTotal += summaryDisplay.FoundStaleTotal;

                // Same summation for Tx channels. Together with the Rx row it forms this device's
                // two-row summary table.
                ChannelSummary txSummaryDisplay = new ChannelSummary("Device Tx");
                foreach (TxChannel channel in device.DeviceTxChannels.AllChannels)
                {
                    txSummaryDisplay.MarkedTotal += channel.MarkedStaleCount;
                    txSummaryDisplay.RefreshTotal += channel.RefreshPropertiesCount;
                    txSummaryDisplay.FoundStaleTotal += channel.FoundStaleCount;
                }
                txTotals.MarkedTotal += txSummaryDisplay.MarkedTotal;
                txTotals.RefreshTotal += txSummaryDisplay.RefreshTotal;
                txTotals.FoundStaleTotal += txSummaryDisplay.FoundStaleTotal;
                Console.WriteLine($"Summary for device : {device.DebugName}");
                List<ChannelSummary> summaryDisplays = new List<ChannelSummary> { summaryDisplay, txSummaryDisplay };
                Console.WriteLine(summaryTable.Tabulate(summaryDisplays, false));
                // Resetting happens only after this device's tables have been printed and its
                // counts added into the totals. The output and the final summary therefore show
                // the values from before the reset. The device and each of its Rx and Tx channels
                // are reset separately.
                if (resetCounts)
                {
                    device.ResetDiagnosticCounts();
                    foreach (RxChannel channel in device.DeviceRxChannels.AllChannels)
                    {
                        channel.ResetDiagnosticCounts();
                    }
                    foreach (TxChannel channel in device.DeviceTxChannels.AllChannels)
                    {
                        channel.ResetDiagnosticCounts();
                    }
                }
            }

            // The cross-device summary appears only for two or more devices. With one device it
            // would repeat that device's own tables, and with none nothing is printed.
            if (routingDevices.Count > 1)
            {
                Console.WriteLine("Summary for specified devices");
                // Shows the summed component counters, one row per DeviceComponentId. The index
                // statistics are not carried into this table.
                Console.WriteLine(componentTable.Tabulate(componentTotals, false));
                List<ChannelSummary> summaryDisplays = new List<ChannelSummary> { rxTotals, txTotals };
                Console.WriteLine(summaryTable.Tabulate(summaryDisplays, false));
            }
        }

        /// <summary>Container for component property query statistics.</summary>
        private class ComponentStatistics
        {
            /// <summary>The name.</summary>
            private readonly string componentName;

            /// <summary>The refresh count.</summary>
            private uint refreshCount;

            /// <summary>The still stale count.</summary>
            private uint stillStaleCount;

            /// <summary>The marked stale count.</summary>
            private uint markedStaleCount;

            /// <summary>The updated count.</summary>
            private uint updatedCount;

            /// <summary>The index statistics.</summary>
            private readonly List<IndexStatistic> indexStatistics;

            /// <summary>Initializes a new instance of the <see cref="ComponentStatistics"/> class.</summary>
            /// <param name="componentName">The name of the component.</param>
            public ComponentStatistics(string componentName)
            {
                // The name is the enum value's text. It fills the "component" column.
                this.componentName = componentName;
                // The list starts empty and receives an entry only for each component index whose
                // refresh or stale count is nonzero.
                indexStatistics = new List<IndexStatistic>();
            }
            /// <summary>Gets the name of the component.</summary>
            /// <value>The name of the component.</value>
            public string ComponentName => componentName;
            /// <summary>Gets or sets the refresh count.</summary>
            /// <value>The refresh count.</value>
            public uint RefreshCount
            {
                get { return refreshCount; }
                set { refreshCount = value; }
            }
            /// <summary>Gets or sets the still stale count.</summary>
            /// <value>The still stale count.</value>
            public uint StillStaleCount
            {
                get { return stillStaleCount; }
                set { stillStaleCount = value; }
            }
            /// <summary>Gets or sets the marked stale count.</summary>
            /// <value>The marked stale count.</value>
            public uint MarkedStaleCount
            {
                get { return markedStaleCount; }
                set { markedStaleCount = value; }
            }
            /// <summary>Gets or sets the updated count.</summary>
            /// <value>The updated count.</value>
            public uint UpdatedCount
            {
                get { return updatedCount; }
                set { updatedCount = value; }
            }
            /// <summary>Gets the index statistics.</summary>
            /// <value>The index statistics.</value>
            public List<IndexStatistic> IndexStatistics => indexStatistics;
        }

        /// <summary>Container for toggled device diagnostic property statistics.</summary>
        private class ChannelSummary
        {
            /// <summary>The label name.</summary>
            private readonly string labelName;

            /// <summary>The marked total.</summary>
            private uint markedTotal;

            /// <summary>The refresh total.</summary>
            private uint refreshTotal;

            /// <summary>The found stale total.</summary>
            private uint foundStaleTotal;

            /// <summary>Initializes a new instance of the <see cref="ChannelSummary"/> class.</summary>
            /// <param name="labelName">The label name.</param>
            public ChannelSummary(string labelName)
            {
                // The three totals start at zero. The caller builds them with += from channel
                // counters or from per-device summaries.
                this.labelName = labelName;
            }
            /// <summary>Gets the label name.</summary>
            /// <value>The label name.</value>
            public string LabelName => labelName;
            /// <summary>Gets or sets the marked total.</summary>
            /// <value>The marked total.</value>
            public uint MarkedTotal
            {
                get { return markedTotal; }
                set { markedTotal = value; }
            }
            /// <summary>Gets or sets the refresh total.</summary>
            /// <value>The refresh total.</value>
            public uint RefreshTotal
            {
                get { return refreshTotal; }
                set { refreshTotal = value; }
            }
            /// <summary>Gets or sets the found stale total.</summary>
            /// <value>The found stale total.</value>
            public uint FoundStaleTotal
            {
                get { return foundStaleTotal; }
                set { foundStaleTotal = value; }
            }
        }

        /// <summary>Container for component index statistics.</summary>
        private class IndexStatistic
        {
            /// <summary>The index.</summary>
            private readonly uint index;

            /// <summary>The refresh count.</summary>
            private readonly uint refreshCount;

            /// <summary>The stale count.</summary>
            private readonly uint staleCount;

            /// <summary>Initializes a new instance of the <see cref="IndexStatistic"/> class.</summary>
            /// <param name="index">The index.</param>
            /// <param name="refreshCount">The refresh count.</param>
            /// <param name="staleCount">The stale count.</param>
            public IndexStatistic(uint index, uint refreshCount, uint staleCount)
            {
                // Immutable record of one component index: its position and the two counters that
                // were nonzero for it.
                this.index = index;
                this.refreshCount = refreshCount;
                this.staleCount = staleCount;
            }
            /// <summary>Gets the index.</summary>
            /// <value>The index.</value>
            public uint Index => index;
            /// <summary>Gets the refresh count.</summary>
            /// <value>The refresh count.</value>
            public uint RefreshCount => refreshCount;
            /// <summary>Gets the stale count.</summary>
            /// <value>The stale count.</value>
            public uint StaleCount => staleCount;
        }
    }

    /// <summary>Displays device status handler states.</summary>
    internal static class ServerSettings
    {
        /// <summary>A lookup table for acquiring handler types from readable names.</summary>
        private static readonly Dictionary<string, Type> handlerTypes = new Dictionary<string, Type>
    {
        { "Network Int", typeof(DeviceNetworkInterfacesHandler) },
        { "Manufacturer Ver", typeof(DeviceManufacturerVersionsHandler) },
        { "Routing Ready", typeof(DeviceRoutingReadyHandler) },
        { "Sample Rate", typeof(DeviceSampleRateHandler) },
        { "Switch Vlan", typeof(DeviceSwitchVlanConfigHandler) }
    };

        /// <summary>Displays all device's status handler states.</summary>
        /// <param name="devices">The devices.</param>
        /// <param name="tabulateFlag">The flag passed on to the tabulator.</param>
        public static void JoinPlugin(IEnumerable<RoutingDevice> devices, bool tabulateFlag)
        {
            // The legend printed before the table explains the cell format the handler columns
            // use: a check mark for status received, then the query attempt count in parentheses.
            Console.WriteLine("Displaying Status Handler states for each device...");
            Console.WriteLine();
            Console.WriteLine("'" + true.ToCheckMarkString() + "' = Has successfully received status.");
            Console.WriteLine("(##) = Number of query attempts.");
            Console.WriteLine();

            List<ColumnDefinition<RoutingDevice>> columnDefinitions = new List<ColumnDefinition<RoutingDevice>>();
            // Builds one column per entry of handlerTypes, with the dictionary key as the header.
            // Keys and Values are read at the same position so that each header stays paired with
            // its handler type.
            for (int index = 0; index < handlerTypes.Count; index++)
            {
                // Copies the loop variable because the lambda below runs later, during tabulation.
                // A for-loop variable is shared across iterations, so without the copy every
                // column would see the final index and go out of range.
                int copyIndex = index;
                columnDefinitions.Add(new ColumnDefinition<RoutingDevice>(handlerTypes.Keys.ElementAt(copyIndex),
                    device =>
                    {
                        var currentHandlerType = handlerTypes.Values.ElementAt(copyIndex);
                        // Takes the first status handler that is an instance of the column's type,
                        // subclasses included. A device with no such handler gets an empty cell.
                        var currentHandler = device.StatusHandlers.FirstOrDefault(handler => currentHandlerType.IsInstanceOfType(handler));
                        // The cell joins the received flag and the attempt count. For example, a
                        // handler with status received after 3 queries shows the check mark
                        // followed by " (3)".
                        if (currentHandler != null) { return currentHandler.HasReceivedStatus.ToCheckMarkString() + $" ({currentHandler.StatusQueryAttempts})"; }
                        return string.Empty;
                    }
                ));
            }

            // Combines the four fixed columns (name, state, online, complete) with the per-handler
            // columns built above.
            Tabulator<RoutingDevice> tabulator = new Tabulator<RoutingDevice>(
                new ColumnDefinition<RoutingDevice>[]
                {
                    new ColumnDefinition<RoutingDevice>("name", a => a.Names),
                    new ColumnDefinition<RoutingDevice>("state", d => d.State),
                    new ColumnDefinition<RoutingDevice>("online", d => (d.IsOnline ?? false).ToCheckMarkString()),
                    new ColumnDefinition<RoutingDevice>("complete", d => d.StatusHandlers.All(sh => sh.HasReceivedStatus).ToCheckMarkString())
                },
                columnDefinitions.ToArray()
            );

            // tabulateFlag is passed straight to Tabulate. The statistics tables in
            // ProcessResolver always pass false in this position.
            Console.WriteLine(tabulator.Tabulate(devices, tabulateFlag));
        }
    }
}
