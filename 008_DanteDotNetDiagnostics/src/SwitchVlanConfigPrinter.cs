/*
 * Prints a table of switch VLAN configurations for each given routing device. For each device,
 * VlanConfigRow.FromDevice builds one row per supported configuration and flags whether it is the
 * current one and whether it is the one applied on reboot. The shared static Tabulator then
 * renders those rows. A device whose handler reports no supported list gets a single message line
 * instead of a table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.ConMon;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal static class SwitchVlanConfigPrinter
    {
        /// <summary>
        /// The column getters read only from VlanConfigRow, so this one static tabulator serves
        /// every device and every call.
        /// </summary>
        private static readonly Tabulator<VlanConfigRow> tabulator = new Tabulator<VlanConfigRow>(
                        new[]
                        {
                            new ColumnDefinition<VlanConfigRow>(
                                "name",
                                row => row.Config.Name),
                            new ColumnDefinition<VlanConfigRow>(
                                "ID",
                                row => row.Config.Id),
                            new ColumnDefinition<VlanConfigRow>(
                                "current",
                                row => row.IsCurrent.ToCheckMarkString()),
                            new ColumnDefinition<VlanConfigRow>(
                                "on reboot" ,
                                row=>row.IsOnReboot.ToCheckMarkString()),
                            new ColumnDefinition<VlanConfigRow>(
                                "port masks",
                                row=>row.Config.VlanPortMasks.Select(mask => mask.ToString("X")).AsString(false, false, " "))
                        });

        public static void Print(IEnumerable<RoutingDevice> devices, bool verbose)
        {
            foreach (DeviceConfigsPair<RoutingDevice, VlanConfigRow[]> deviceConfigs in devices.Select(
                         device => new DeviceConfigsPair<RoutingDevice, VlanConfigRow[]>(device, VlanConfigRow.FromDevice(device))))
            {
                // Only a null list takes this branch. An empty supported list still prints the
                // heading and a table with no rows.
                if (deviceConfigs.configs is null)
                {
                    Console.WriteLine("No switch VLAN configurations available for {0}.", deviceConfigs.device);
                }
                else
                {
                    Console.WriteLine("Switch VLAN configuration for {0}:", deviceConfigs.device);
                    // verbose is passed straight to the tabulator, and this method does not use it
                    // otherwise.
                    Console.WriteLine(tabulator.Tabulate(deviceConfigs.configs, verbose));
                }
            }
        }

        private class VlanConfigRow
        {
            /// <summary>
            /// The constructor is private, so rows are only made through FromDevice, and their
            /// properties cannot change after construction.
            /// </summary>
            private VlanConfigRow(SwitchVlanConfig config, bool isCurrent, bool isOnReboot)
            {
                Config = config;
                IsCurrent = isCurrent;
                IsOnReboot = isOnReboot;
            }

            public static VlanConfigRow[]? FromDevice(RoutingDevice device)
            {
                DeviceSwitchVlanConfigHandler handler = device.SwitchVlanConfigHandler;
                SwitchVlanConfig[]? supportedEntities = handler.SupportedSwitchVlanConfigs;
                // Each flag comes from Equals against the handler's current and on-reboot
                // configurations. One row can therefore carry both check marks, and a config that
                // matches neither gets none.
                return supportedEntities?.Select(config => new VlanConfigRow(
                                                     config,
                                                     config.Equals(handler.CurrentSwitchVlanConfig),
                                                     config.Equals(handler.SwitchVlanConfigOnReboot))).ToArray();
            }

            /// <summary>
            /// Switch VLAN configuration details description.
            /// </summary>
            public SwitchVlanConfig Config { get; private set; }

            /// <summary>
            /// Is the switch VLAN configuration active?
            /// </summary>
            public bool IsCurrent { get; private set; }

            /// <summary>
            /// Flag indicating if the switch VLAN configuration will be set on next reboot.
            /// </summary>
            public bool IsOnReboot { get; private set; }
        }
    }
}
