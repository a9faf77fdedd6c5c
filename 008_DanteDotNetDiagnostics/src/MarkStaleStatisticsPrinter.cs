/*
 * Prints, for each routing device, tables of per-component refresh and stale counts, per-index
 * change counts and optional per-channel stale counts, then a per-device Rx/Tx summary. Component
 * and channel figures are also added into running totals, which are printed as a cross-device
 * summary when more than one device is given. The static tabulators fix each table's columns once
 * and are reused for every device. The nested classes only hold the rows being printed. When
 * requested, each device's and channel's counters are reset only after they have been read and
 * printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using DeviceComponentId = DanteFacade.Routing.DeviceComponentId;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Provides statistics of the different ways a device has been queried and updated.
    /// </summary>
    internal static class MarkStaleStatisticsPrinter
    {
        #region Private Fields

        /// <summary>
        /// Columns of the per-component table; the cross-device component totals reuse it, so both
        /// tables share one layout.
        /// </summary>
        private static readonly Tabulator<ComponentStatistics> componentTable = new Tabulator<ComponentStatistics>(
            new ColumnDefinition<ComponentStatistics>("component", p => p.ComponentName),
            new ColumnDefinition<ComponentStatistics>("refresh", p => p.RefreshCount),
            new ColumnDefinition<ComponentStatistics>("still stale", p => p.StillStaleCount),
            new ColumnDefinition<ComponentStatistics>("marked stale", p => p.MarkedStaleCount),
            new ColumnDefinition<ComponentStatistics>("updated", p => p.UpdatedCount));

        /// <summary>
        /// Columns read straight from each Rx channel object; this table is printed only when
        /// showChannels is set.
        /// </summary>
        private static readonly Tabulator<DanteFacade.Routing.RxChannel> rxChannelTable = new Tabulator<DanteFacade.Routing.RxChannel>(
            new ColumnDefinition<DanteFacade.Routing.RxChannel>("channel", p => p.DebugName),
            new ColumnDefinition<DanteFacade.Routing.RxChannel>("marked stale", p => p.MarkedStaleCount),
            new ColumnDefinition<DanteFacade.Routing.RxChannel>("refreshed", p => p.RefreshPropertiesCount),
            new ColumnDefinition<DanteFacade.Routing.RxChannel>("found stale", p => p.FoundStaleCount));

        /// <summary>
        /// Tx counterpart of the Rx channel table, printed under the same condition.
        /// </summary>
        private static readonly Tabulator<DanteFacade.Routing.TxChannel> txChannelTable = new Tabulator<DanteFacade.Routing.TxChannel>(
            new ColumnDefinition<DanteFacade.Routing.TxChannel>("channel", p => p.DebugName),
            new ColumnDefinition<DanteFacade.Routing.TxChannel>("marked stale", p => p.MarkedStaleCount),
            new ColumnDefinition<DanteFacade.Routing.TxChannel>("refreshed", p => p.RefreshPropertiesCount),
            new ColumnDefinition<DanteFacade.Routing.TxChannel>("found stale", p => p.FoundStaleCount));

        /// <summary>
        /// Each summary table has two rows, Rx then Tx, each adding up the channel counters of one
        /// device or of all devices.
        /// </summary>
        private static readonly Tabulator<ChannelTotals> summaryTable = new Tabulator<ChannelTotals>(
            new ColumnDefinition<ChannelTotals>("summary", p => p.LabelName),
            new ColumnDefinition<ChannelTotals>("marked stale", p => p.MarkedTotal),
            new ColumnDefinition<ChannelTotals>("refresh", p => p.RefreshTotal),
            new ColumnDefinition<ChannelTotals>("found stale", p => p.FoundStaleTotal));

        /// <summary>
        /// Rows exist only for indexes that had at least one change or stale mark.
        /// </summary>
        private static readonly Tabulator<IndexStatistic> indexTable = new Tabulator<IndexStatistic>(
            new ColumnDefinition<IndexStatistic>("index", p => p.Index),
            new ColumnDefinition<IndexStatistic>("change", p => p.RefreshCount),
            new ColumnDefinition<IndexStatistic>("marked stale", p => p.StaleCount));

        #endregion Private Fields

        #region Internal Methods

        /// <summary>
        /// Displays the statistics of the different ways a device has been queried and updated.
        /// </summary>
        public static void Print(IEnumerable<RoutingDevice> devices, bool showChannels, bool resetCounts)
        {
            // Running totals across all devices, built from each device's own Rx/Tx sums.
            ChannelTotals totalRx = new ChannelTotals("Device Rx");
            ChannelTotals totalTx = new ChannelTotals("Device Tx");

            // One slot per enum value, indexed by the value cast to int; this needs the values to
            // run from 0 to count minus one, or the cast index falls outside the array and throws.
            ComponentStatistics[] componentTotals = new ComponentStatistics[Enum.GetNames(typeof(DeviceComponentId)).Length];
            foreach (object componentId in Enum.GetValues(typeof(DeviceComponentId)))
            {
                componentTotals[(int)componentId] = new ComponentStatistics(componentId.ToString());
            }

            // Materializing once lets the loop and the final Count check use the same items
            // without enumerating the source twice.
            IList<RoutingDevice> deviceList = devices as IList<RoutingDevice> ?? devices.ToList();
            foreach (RoutingDevice device in deviceList)
            {
                Console.WriteLine("Statistics for device : " + device.DebugName);

                // A fresh array per device; it feeds this device's table and index tables and is
                // then folded into componentTotals.
                ComponentStatistics[] componentStatistics = new ComponentStatistics[Enum.GetNames(typeof(DeviceComponentId)).Length];
                foreach (object componentId in Enum.GetValues(typeof(DeviceComponentId)))
                {
                    int id = (int)componentId;
                    DeviceComponentId compId = (DeviceComponentId)componentId;

                    componentStatistics[id] = new ComponentStatistics(componentId.ToString())
                    {
                        RefreshCount = device.UpdateComponentCount(compId),
                        StillStaleCount = device.ComponentStillStaleCount(compId),
                        MarkedStaleCount = device.MarkedComponentStaleCount(compId),
                        UpdatedCount = device.UpdateComponentCount(compId)
                    };

                    // Scans indexes 0 to MaxComponentIndex - 1 and keeps only active ones; with a
                    // maximum of 4 and activity only at index 2 (3 changes, 1 stale mark), the
                    // list gets the single entry (2, 3, 1).
                    for (uint idx = 0; idx < device.MaxComponentIndex; idx++)
                    {
                        uint localRefreshCount = device.UpdateComponentIndexCount(compId, idx);
                        uint localStaleCount = device.MarkedComponentIndexStaleCount(compId, idx);

                        if ((localRefreshCount > 0) || (localStaleCount > 0))
                        {
                            componentStatistics[id].IndexStatistics.Add(new IndexStatistic(idx, localRefreshCount, localStaleCount));
                        }
                    }

                    // Adds this device's counts into the cross-device row for the same component;
                    // index lists are not carried over, so the totals table has no index
                    // breakdown.
                    componentTotals[id].RefreshCount += componentStatistics[id].RefreshCount;
                    componentTotals[id].StillStaleCount += componentStatistics[id].StillStaleCount;
                    componentTotals[id].MarkedStaleCount += componentStatistics[id].MarkedStaleCount;
                    componentTotals[id].UpdatedCount += componentStatistics[id].UpdatedCount;
                }

                Console.WriteLine(componentTable.Tabulate(componentStatistics, false));

                if (showChannels)
                {
                    Console.WriteLine(rxChannelTable.Tabulate(device.DeviceRxChannels.AllChannels, false));
                    Console.WriteLine(txChannelTable.Tabulate(device.DeviceTxChannels.AllChannels, false));
                }

                // A component with an empty index list prints nothing here, so a device with no
                // per-index activity shows no index tables.
                foreach (object componentId in Enum.GetValues(typeof(DeviceComponentId)))
                {
                    if (componentStatistics[(int)componentId].IndexStatistics.Count > 0)
                    {
                        Console.WriteLine(string.Format("index change counts for {0}", componentId));
                        Console.WriteLine(indexTable.Tabulate(componentStatistics[(int)componentId].IndexStatistics, false));
                    }
                }

                {
                    // Sums this device's Rx channel counters; two channels marked stale 2 and 5
                    // times give a MarkedTotal of 7, which is then added to totalRx.
                    ChannelTotals deviceRx = new ChannelTotals("Device Rx");
                    foreach (RxChannel channel in device.DeviceRxChannels.AllChannels)
                    {
                        deviceRx.MarkedTotal += channel.MarkedStaleCount;
                        deviceRx.RefreshTotal += channel.RefreshPropertiesCount;
                        deviceRx.FoundStaleTotal += channel.FoundStaleCount;
                    }
                    totalRx.MarkedTotal += deviceRx.MarkedTotal;
                    totalRx.RefreshTotal += deviceRx.RefreshTotal;
                    totalRx.FoundStaleTotal += deviceRx.FoundStaleTotal;

                    {
                        // Same summing for Tx channels, added into totalTx.
                        ChannelTotals deviceTx = new ChannelTotals("Device Tx");
                        foreach (TxChannel channel in device.DeviceTxChannels.AllChannels)
                        {
                            deviceTx.MarkedTotal += channel.MarkedStaleCount;
                            deviceTx.RefreshTotal += channel.RefreshPropertiesCount;
                            deviceTx.FoundStaleTotal += channel.FoundStaleCount;
                        }
                        totalTx.MarkedTotal += deviceTx.MarkedTotal;
                        totalTx.RefreshTotal += deviceTx.RefreshTotal;
                        totalTx.FoundStaleTotal += deviceTx.FoundStaleTotal;

                        Console.WriteLine("Summary for device : " + device.DebugName);
                        {
                            List<ChannelTotals> totals = new List<ChannelTotals>
                            {
                                deviceRx,
                                deviceTx
                            };
                            Console.WriteLine(summaryTable.Tabulate(totals, false));

                            // The reset comes after this device's counters were printed and added
                            // to the running totals, so the closing summary still holds the values
                            // read before the reset, and the next call counts from zero.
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
                    }
                }
            }

            // With a single device this summary would repeat that device's own, so it is printed
            // only for two or more; with no devices the method prints nothing.
            if (deviceList.Count > 1)
            {
                Console.WriteLine("Summary for specified devices");
                Console.WriteLine(componentTable.Tabulate(componentTotals, false));

                List<ChannelTotals> totals = new List<ChannelTotals>
                {
                    totalRx,
                    totalTx
                };
                Console.WriteLine(summaryTable.Tabulate(totals, false));
            }
        }

        #endregion Internal Methods
        #region Private Nested Classes

        /// <summary>
        /// One row per component, either for one device or, in componentTotals, summed over
        /// devices; the counts are settable so they can be accumulated.
        /// </summary>
        private class ComponentStatistics
        {
            public ComponentStatistics(string componentName)
            {
                this.componentName = componentName;
                indexStatistics = new List<IndexStatistic>();
            }

            public string ComponentName { get { return componentName; } }
            public uint RefreshCount { get { return refreshCount; } set { refreshCount = value; } }
            public uint StillStaleCount { get { return stillStaleCount; } set { stillStaleCount = value; } }
            public uint MarkedStaleCount { get { return markedStaleCount; } set { markedStaleCount = value; } }
            public uint UpdatedCount { get { return updatedCount; } set { updatedCount = value; } }

            public List<IndexStatistic> IndexStatistics
            {
                get
                {
                    return indexStatistics;
                }
            }

            private readonly string componentName;
            private uint refreshCount;
            private uint stillStaleCount;
            private uint markedStaleCount;
            private uint updatedCount;
            private readonly List<IndexStatistic> indexStatistics;
        }

        /// <summary>
        /// A row of the Rx/Tx summary; its totals start at zero and are added to channel by
        /// channel.
        /// </summary>
        private class ChannelTotals
        {
            public ChannelTotals(string labelName)
            {
                this.labelName = labelName;
            }

            public string LabelName { get { return labelName; } }
            public uint MarkedTotal { get { return markedTotal; } set { markedTotal = value; } }
            public uint RefreshTotal { get { return refreshTotal; } set { refreshTotal = value; } }
            public uint FoundStaleTotal { get { return foundStaleTotal; } set { foundStaleTotal = value; } }

            private readonly string labelName;
            private uint markedTotal;
            private uint refreshTotal;
            private uint foundStaleTotal;
        }

        /// <summary>
        /// An immutable row for one index of one component, built only when one of its counts is
        /// nonzero.
        /// </summary>
        private class IndexStatistic
        {
            public IndexStatistic(uint index, uint refreshCount, uint staleCount)
            {
                this.index = index;
                this.refreshCount = refreshCount;
                this.staleCount = staleCount;
            }

            public uint Index { get { return index; } }
            public uint RefreshCount { get { return refreshCount; } }
            public uint StaleCount { get { return staleCount; } }

            private readonly uint index;
            private readonly uint refreshCount;
            private readonly uint staleCount;
        }
        #endregion Private Nested Classes
    }
}
