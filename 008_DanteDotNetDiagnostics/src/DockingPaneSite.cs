/*
 * Prints, for each given device, a table of its supported switch VLAN configurations, marking
 * which one is current and which applies on reboot. JoinPane pairs each device with rows built by
 * SwitchVlanConfigEntry.GetAll and formats them with one shared static tabulator. The verbose flag
 * is passed straight to that tabulator. A device whose handler reports no supported list gets a
 * one-line message instead of a table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// The tabulator is static and read-only, so every call formats with the same five columns.
    /// </summary>
    internal static class DockingPaneSite
    {
        /// <summary>
        ///     Tabulator used to print switch VLAN config information in a nice tabulated manner.
        /// </summary>
        private static readonly Tabulator<SwitchVlanConfigEntry> tabulator
            = new Tabulator<SwitchVlanConfigEntry>(new[]
                                             {
                                                 new ColumnDefinition<SwitchVlanConfigEntry>("name", e => e.Config.Name),
                                                 new ColumnDefinition<SwitchVlanConfigEntry>("ID",   e => e.Config.Id),
                                                 new ColumnDefinition<SwitchVlanConfigEntry>("current",  e => e.IsCurrent.ToCheckMarkString()),
                                                 new ColumnDefinition<SwitchVlanConfigEntry>("on reboot", e => e.IsOnReboot.ToCheckMarkString()),
                                                 new ColumnDefinition<SwitchVlanConfigEntry>("port masks", e => e.Config.VlanPortMasks.Select(mask => mask.ToString("X")).AsString(false, false, " "))
                                             });

        // Given devices prints their available switch VLAN configuration options to the standard output.
        public static void JoinPane(IEnumerable<RoutingDevice> devices, bool verbose)
        {
            // The Select is lazy, so GetAll runs for each device only when the loop reaches it.
            foreach (var entry in devices.Select(d => new { device = d, configs = SwitchVlanConfigEntry.GetAll(d) }))
            {
                // Null means the handler gave no supported list. An empty array would instead
                // print the header followed by an empty table.
                if (entry.configs == null)
                {
                    Console.WriteLine("No switch VLAN configurations available for {0}.", entry.device);
                }
                else
                {
                    Console.WriteLine("Switch VLAN configuration for {0}:", entry.device);
                    Console.WriteLine(tabulator.Tabulate(entry.configs, verbose));
                }
            }
        }
        /// <summary>
        /// Immutable row type: values are set once in the constructor, and the private setters keep
        /// outside code from changing them.
        /// </summary>
        private class SwitchVlanConfigEntry
        {
            private SwitchVlanConfig config;
            private bool isCurrent;
            private bool isOnReboot;
            /// <summary>
            /// The constructor is private, so GetAll is the only way to create rows.
            /// </summary>
            private SwitchVlanConfigEntry(SwitchVlanConfig config, bool isCurrent, bool isOnReboot)
            {
                Config      = config;
                IsCurrent   = isCurrent;
                IsOnReboot  = isOnReboot;
            }
            /// <summary>
            /// Each row's flags come from Equals comparisons against the handler's current and
            /// on-reboot configs. For example, with supported configs A, B and C, current B and
            /// on-reboot C, the rows are A (no, no), B (yes, no) and C (no, yes). If one config is
            /// both current and on-reboot, that row gets both marks.
            /// </summary>
            public static SwitchVlanConfigEntry[] GetAll(RoutingDevice device)
            {
                var handler = device.SwitchVlanConfigHandler;
                SwitchVlanConfig[] configs = handler.SupportedSwitchVlanConfigs;
                if (configs == null)
                {
                    return null;
                }
                // ToArray fixes the flags at the moment of the call, so later handler changes do
                // not alter rows already built.
                return configs.Select(c => new SwitchVlanConfigEntry(c,
                                                                     c.Equals(handler.CurrentSwitchVlanConfig),
                                                                     c.Equals(handler.SwitchVlanConfigOnReboot)))
                              .ToArray();
            }
            public SwitchVlanConfig Config
            {
                get => config;
                private set => config = value;
            }
            public bool IsCurrent
            {
                get => isCurrent;
                private set => isCurrent = value;
            }
            public bool IsOnReboot
            {
                get => isOnReboot;
                private set => isOnReboot = value;
            }
        }
    }
}
