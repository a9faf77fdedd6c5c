/*
 * Prints a table of switch VLAN configurations for each given routing device. Each device's
 * handler is asked for its supported configurations, and each one is wrapped in an ActionToken.
 * The token records whether that configuration equals the handler's current one and the one used
 * after reboot. The shared static tabulator turns the tokens into name, ID, two check-mark columns
 * and hex port masks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal static class PathStack
    {
        public static void JoinPlugin(IEnumerable<RoutingDevice> devices, bool tabulateFlag)
        {
            // The anonymous pair keeps each device beside its tokens, so both console messages
            // below can name it.
            foreach (var entry in devices
                .Select(device => new { device, configs = ActionToken.CreateForDevice(device) }))
            {
                // A null array means the handler reported no supported configurations; the device
                // gets a line of its own and the loop moves to the next one.
                if (entry.configs == null)
                {
                    Console.WriteLine("No switch VLAN configurations available for {0}.", entry.device);
                    continue;
                }

                Console.WriteLine("Switch VLAN configuration for {0}:", entry.device);
                Console.WriteLine(
                    switchVlanTable.Tabulate(
                        entry.configs,
                        tabulateFlag));
            }
        }

        /// <summary>
        /// Built once when the type is initialised and shared by every call; each column reads the
        /// token's Config or one of its two flags. The port masks column writes each mask as
        /// uppercase hex joined into one string, so an integer mask of 255 shows as FF.
        /// </summary>
        private static readonly Tabulator<ActionToken> switchVlanTable = new Tabulator<ActionToken>(
            new ColumnDefinition<ActionToken>("name", token => token.Config.Name),
            new ColumnDefinition<ActionToken>("ID", token => token.Config.Id),
            new ColumnDefinition<ActionToken>("current", token => token.IsCurrent.ToCheckMarkString()),
            new ColumnDefinition<ActionToken>("on reboot", token => token.IsOnReboot.ToCheckMarkString()),
            new ColumnDefinition<ActionToken>("port masks", token => token.Config.VlanPortMasks
                .Select(mask => mask.ToString("X"))
                .AsString(false, false, " ")));

        /// <summary>
        /// Pairs one configuration with two flags that are worked out when the token is created.
        /// The tabulator can then read them without querying the handler again.
        /// </summary>
        private class ActionToken
        {
            private ActionToken(DanteFacade.ConMon.SwitchVlanConfig config, bool isCurrent, bool isOnReboot)
            {
                Config = config;
                IsCurrent = isCurrent;
                IsOnReboot = isOnReboot;
            }

            public static ActionToken[] CreateForDevice(RoutingDevice device)
            {
                var handler = device.SwitchVlanConfigHandler;
                var supportedConfigs = handler.SupportedSwitchVlanConfigs;
                if (supportedConfigs == null)
                {
                    return null;
                }

                // Matching uses the configuration's Equals. A configuration equal to both handler
                // properties is marked in both columns, and one matching neither gets no mark.
                return supportedConfigs
                    .Select(config => new ActionToken(
                        config,
                        config.Equals(handler.CurrentSwitchVlanConfig),
                        config.Equals(handler.SwitchVlanConfigOnReboot)))
                    .ToArray();
            }

            public DanteFacade.ConMon.SwitchVlanConfig Config
            {
                get { return config; }
                private set { config = value; }
            }

            public bool IsCurrent
            {
                get { return isCurrent; }
                private set { isCurrent = value; }
            }

            public bool IsOnReboot
            {
                get { return isOnReboot; }
                private set { isOnReboot = value; }
            }

            private DanteFacade.ConMon.SwitchVlanConfig config;
            private bool isCurrent;
            private bool isOnReboot;
        }
    }
}
