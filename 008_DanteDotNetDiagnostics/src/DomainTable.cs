/*
 * Prints update and staleness counters for a set of routing devices to the console. Each device
 * gets its own section, and when there is more than one device a cross-device summary follows. For
 * each device, the per-component counters are read through every DeviceComponentId value into
 * ToolboxLayout rows, along with per-index counts for indices that saw activity. Its Rx and Tx
 * channel counters are summed into TextFileStack rows. All of these are printed through shared
 * static Tabulator instances, while running totals across devices build up in objects created at
 * the start. The two flags choose whether per-channel tables print and whether the device and
 * channel counters are reset after printing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.Routing;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using RxChannel = DanteFacade.Routing.RxChannel;
using TxChannel = DanteFacade.Routing.TxChannel;

namespace DanteDotNet.Diagnostics
{
    // serves as a diagnostic tool to run and examine updating and staleness behavior of the library
    internal static class DomainTable
    {
        /// <summary>
        /// One row of per-component counters: the component name, four counts and the per-index
        /// rows for that component. The same type serves for per-device rows, whose counts are set
        /// once, and for cross-device summary rows, which are increased per device and whose
        /// IndexStatistics list stays empty.
        /// </summary>
        private class ToolboxLayout
        {
            private readonly string _componentName;
            private uint _updateCount;
            private uint _stillStaleCount;
            private uint _markedStaleCount;
            private uint _updatedCount;
            private readonly List<AddinAttribute> _indexStatistics;

            public ToolboxLayout(string componentName)
            {
                this._componentName = componentName;
                this._indexStatistics = new List<AddinAttribute>();
            }

            public string ComponentName
            {
                get { return this._componentName; }
            }

            public uint UpdateCount
            {
                get { return this._updateCount; }
                set { this._updateCount = value; }
            }

            public uint StillStaleCount
            {
                get { return this._stillStaleCount; }
                set { this._stillStaleCount = value; }
            }

            public uint MarkedStaleCount
            {
                get { return this._markedStaleCount; }
                set { this._markedStaleCount = value; }
            }

            public uint UpdatedCount
            {
                get { return this._updatedCount; }
                set { this._updatedCount = value; }
            }

            public List<AddinAttribute> IndexStatistics
            {
                get { return this._indexStatistics; }
            }
        }

        /// <summary>
        /// Row of summed channel counters under a label. It is used both for one device's Rx or Tx
        /// totals and for the running totals over all devices, which start at zero and grow once
        /// per device.
        /// </summary>
        private class TextFileStack
        {
            private readonly string _labelName;
            private uint _markedTotal;
            private uint _refreshTotal;
            private uint _foundStaleTotal;

            public TextFileStack(string labelName)
            {
                _labelName = labelName;
            }

            public string LabelName
            {
                get { return this._labelName; }
            }

            public uint MarkedTotal
            {
                get { return this._markedTotal; }
                set { this._markedTotal = value; }
            }

            public uint RefreshTotal
            {
                get { return this._refreshTotal; }
                set { this._refreshTotal = value; }
            }

            public uint FoundStaleTotal
            {
                get { return this._foundStaleTotal; }
                set { this._foundStaleTotal = value; }
            }
        }

        /// <summary>
        /// Read-only row for one component index of one device: the index, its update count and its
        /// marked-stale count as read at collection time.
        /// </summary>
        private class AddinAttribute
        {
            private readonly uint _index;
            private readonly uint _updateCount;
            private readonly uint _staleCount;

            public AddinAttribute(uint index, uint updateCount, uint staleCount)
            {
                _index = index;
                _updateCount = updateCount;
                _staleCount = staleCount;
            }

            public uint Index
            {
                get { return this._index; }
            }

            public uint UpdateCount
            {
                get { return this._updateCount; }
            }

            public uint StaleCount
            {
                get { return this._staleCount; }
            }
        }

        /// <summary>
        /// Column layout for component rows; the lambdas read the row properties only when Tabulate
        /// is called, so these shared static instances keep no per-call state.
        /// </summary>
        private static readonly Tabulator<ToolboxLayout> ToolboxLayoutTabulator = new Tabulator<ToolboxLayout>(
            new ColumnDefinition<ToolboxLayout>("component", layout => layout.ComponentName),
            new ColumnDefinition<ToolboxLayout>("update", layout => layout.UpdateCount),
            new ColumnDefinition<ToolboxLayout>("still stale", layout => layout.StillStaleCount),
            new ColumnDefinition<ToolboxLayout>("marked stale", layout => layout.MarkedStaleCount),
            new ColumnDefinition<ToolboxLayout>("updated", layout => layout.UpdatedCount));

        /// <summary>
        /// The Rx and Tx channel tables read counters straight from the channel objects, so their
        /// rows show the same values that are summed into each device's TextFileStack rows further
        /// down.
        /// </summary>
        private static readonly Tabulator<RxChannel> RxChannelTabulator = new Tabulator<RxChannel>(
            new ColumnDefinition<RxChannel>("channel", o => o.DebugName),
            new ColumnDefinition<RxChannel>("marked stale", o => o.MarkedStaleCount),
            new ColumnDefinition<RxChannel>("refreshed", o => o.RefreshPropertiesCount),
            new ColumnDefinition<RxChannel>("found stale", o => o.FoundStaleCount));

        private static readonly Tabulator<TxChannel> TxChannelTabulator = new Tabulator<TxChannel>(
            new ColumnDefinition<TxChannel>("channel", o => o.DebugName),
            new ColumnDefinition<TxChannel>("marked stale", o => o.MarkedStaleCount),
            new ColumnDefinition<TxChannel>("refreshed", o => o.RefreshPropertiesCount),
            new ColumnDefinition<TxChannel>("found stale", o => o.FoundStaleCount));

        /// <summary>
        /// The LabelName column is what tells the Rx and Tx rows apart when both are printed in one
        /// table.
        /// </summary>
        private static readonly Tabulator<TextFileStack> TextFileStackTabulator = new Tabulator<TextFileStack>(
            new ColumnDefinition<TextFileStack>("summary", o => o.LabelName),
            new ColumnDefinition<TextFileStack>("marked stale", o => o.MarkedTotal),
            new ColumnDefinition<TextFileStack>("refresh", o => o.RefreshTotal),
            new ColumnDefinition<TextFileStack>("found stale", o => o.FoundStaleTotal));

        /// <summary>
        /// Only indices with a nonzero update or marked-stale count ever reach this table.
        /// </summary>
        private static readonly Tabulator<AddinAttribute> IndexChangeCountTabulator = new Tabulator<AddinAttribute>(
            new ColumnDefinition<AddinAttribute>("index", o => o.Index),
            new ColumnDefinition<AddinAttribute>("update", o => o.UpdateCount),
            new ColumnDefinition<AddinAttribute>("marked stale", o => o.StaleCount));

        // displays updating and staleness statistics for the specified devices.
        // if containerHeader is set, will display channel changes for each device
        public static void BatchBuildServer(IEnumerable<RoutingDevice> routingDevices, bool containerHeader, bool containerHandle)
        {
            // Running totals across all devices, increased by each device's Rx and Tx sums once
            // those are computed.
            TextFileStack summaryRx = new TextFileStack("Device Rx");
            TextFileStack summaryTx = new TextFileStack("Device Tx");

            // The array length is the number of enum names, and slots are addressed by casting
            // each value to int, so DeviceComponentId must have distinct values 0 through N-1; any
            // value outside that range would throw IndexOutOfRangeException here or in the device
            // loop.
            ToolboxLayout[] summaryRoutingComponentCounters = new ToolboxLayout[Enum.GetNames(typeof(DeviceComponentId)).Length];
            foreach (object id in Enum.GetValues(typeof(DeviceComponentId)))
                summaryRoutingComponentCounters[(int) id] = new ToolboxLayout(id.ToString());

            // The sequence is materialized once because it is walked in the loop and then counted
            // afterwards; a lazy sequence would otherwise be enumerated twice.
            IList<RoutingDevice> routingDeviceList = (routingDevices as IList<RoutingDevice>) ?? routingDevices.ToList();
            foreach (var device in routingDeviceList)
            {
                Console.WriteLine("Statistics for device : " + device.DebugName);
                // Fresh counters for each device, so each device's table shows only its own values
                // while the summary array keeps the sum.
                ToolboxLayout[] counters = new ToolboxLayout[Enum.GetNames(typeof(DeviceComponentId)).Length];
                foreach (object id in Enum.GetValues(typeof(DeviceComponentId)))
                {
                    // idnum addresses the array slot and componentId is the typed value passed to
                    // the device's counter methods; both come from the same boxed enum value.
                    int idnum = (int)id;
                    DeviceComponentId componentId = (DeviceComponentId)id;
                    counters[idnum] = new ToolboxLayout(id.ToString())
                    {
                        UpdateCount = device.UpdateComponentCount(componentId),
                        StillStaleCount = device.ComponentStillStaleCount(componentId),
                        MarkedStaleCount = device.MarkedComponentStaleCount(componentId),
                        UpdatedCount = device.ComponentUpdatedCount(componentId)
                    };

                    //collect per-index counts for indices that saw any activity
                    for (uint index = 0; index < device.MaxComponentIndex; index++)
                    {
                        // Every index from 0 up to, but not including, MaxComponentIndex is
                        // queried for each component.
                        uint indexUpdateCount = device.UpdateComponentIndexCount(componentId, index);
                        uint indexStaleCount = device.MarkedComponentIndexStaleCount(componentId, index);
                        // Example: if index 3 had 2 updates and 0 marked stale, it becomes row (3,
                        // 2, 0), while an index with both counts at 0 adds no row.
                        if (indexUpdateCount > 0 || indexStaleCount > 0)
                            counters[idnum].IndexStatistics.Add(new AddinAttribute(index, indexUpdateCount, indexStaleCount));
                    }

                    //accumulate component counters across all devices
                    summaryRoutingComponentCounters[idnum].UpdateCount += counters[idnum].UpdateCount;
                    summaryRoutingComponentCounters[idnum].StillStaleCount += counters[idnum].StillStaleCount;
                    summaryRoutingComponentCounters[idnum].MarkedStaleCount += counters[idnum].MarkedStaleCount;
                    summaryRoutingComponentCounters[idnum].UpdatedCount += counters[idnum].UpdatedCount;
                }
                // The component table prints before the channel and per-index tables, and all of
                // them print before any reset, so they show the counts as they were read.
                Console.WriteLine(ToolboxLayoutTabulator.Tabulate(counters, false)); //show stale and updated counts for all components of the device

                // Per-channel tables appear only when containerHeader is true; the Rx and Tx sums
                // below are computed either way.
                if(containerHeader)
                {
                    Console.WriteLine(RxChannelTabulator.Tabulate(device.DeviceRxChannels.AllChannels, false)); //show Rx channel changes and stale counts
                    Console.WriteLine(TxChannelTabulator.Tabulate(device.DeviceTxChannels.AllChannels, false)); //show Tx channel changes and stale counts
                }

                //when any device component experiences stale/update changes
                foreach (object id in Enum.GetValues(typeof(DeviceComponentId)))
                {
                    // A per-index table prints only for components whose list received at least
                    // one row, and each is headed by the component name.
                    if (counters[(int)id].IndexStatistics.Count > 0)
                    {
                        Console.WriteLine($"index change counts for {id}");
                        Console.WriteLine(IndexChangeCountTabulator.Tabulate(counters[(int)id].IndexStatistics, false));
                    }
                }


                //channel aggregaet summary update
                TextFileStack rxDeviceSummary = new TextFileStack("Device Rx");

                //rx summary
                foreach (var chan in device.DeviceRxChannels.AllChannels)
                {
                    // Each Rx channel adds its three counters to this device's row; a device with
                    // no Rx channels yields a row of zeros.
                    rxDeviceSummary.MarkedTotal += chan.MarkedStaleCount;
                    rxDeviceSummary.RefreshTotal += chan.RefreshPropertiesCount;
                    rxDeviceSummary.FoundStaleTotal += chan.FoundStaleCount;
                }
                
                //summarize overall channel changes
                summaryRx.MarkedTotal += rxDeviceSummary.MarkedTotal;
                summaryRx.RefreshTotal += rxDeviceSummary.RefreshTotal;
                summaryRx.FoundStaleTotal += rxDeviceSummary.FoundStaleTotal;

                
                //tx summary
                TextFileStack txDeviceSummary = new TextFileStack("Device Tx");
                // Same summing as for Rx, applied over the Tx channels.
                foreach (var chan in device.DeviceTxChannels.AllChannels)
                {
                    txDeviceSummary.MarkedTotal += chan.MarkedStaleCount;
                    txDeviceSummary.RefreshTotal += chan.RefreshPropertiesCount;
                    txDeviceSummary.FoundStaleTotal += chan.FoundStaleCount;
                }

                //summarize overall channel changes
                summaryTx.MarkedTotal += txDeviceSummary.MarkedTotal;
                summaryTx.RefreshTotal += txDeviceSummary.RefreshTotal;
                summaryTx.FoundStaleTotal += txDeviceSummary.FoundStaleTotal;

                Console.WriteLine("Summary for device : " + device.DebugName);
                // The device's Rx and Tx rows are printed together as one two-row table.
                List<TextFileStack> summarizeDeviceActivity = new List<TextFileStack> { rxDeviceSummary, txDeviceSummary };
                Console.WriteLine(TextFileStackTabulator.Tabulate(summarizeDeviceActivity, false)); //show overall channel-based stale counts

                //reset tracking statistics after display for the next display
                if (containerHandle)
                {
                    // Resetting comes after every table and sum for this device, so the printed
                    // values and running totals already hold the counts, and a later call shows
                    // only activity since this point. The device and each of its Rx and Tx
                    // channels are reset through their own calls.
                    device.ResetDiagnosticCounts();
                    foreach (var chan in device.DeviceRxChannels.AllChannels)
                        chan.ResetDiagnosticCounts();
                    foreach (var chan in device.DeviceTxChannels.AllChannels)
                        chan.ResetDiagnosticCounts();
                }

            }

            // The cross-device tables print only for two or more devices. Example: a component
            // with 5 updates on one device and 7 on another shows 12 here.
            if (routingDeviceList.Count > 1)
            {
                Console.WriteLine("Summary for specified devices");
                Console.WriteLine(ToolboxLayoutTabulator.Tabulate(summaryRoutingComponentCounters, false)); //show aggregate component counters
                
                //summarize all device io channel-based stale counters
                List<TextFileStack> summaryDeviceChannelActivity = new List<TextFileStack> { summaryRx, summaryTx };
                Console.WriteLine(TextFileStackTabulator.Tabulate(summaryDeviceChannelActivity, false)); //for aggregate devices summary
            }
        }
    }
}
