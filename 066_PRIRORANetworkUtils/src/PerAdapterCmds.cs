using System;
using System.Linq;
using PRIRORA.CmdInterp;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Each network interface or adapter has its own menu level (i.e. directory).
    /// PerAdapterCmds wires up the methods exposed by PRIRORA.NetworkUtils.AdapterConfig to
    /// commands which can be run using the CmdInterpreter level directory.
    /// </summary>
    public class PerAdapterCmds
    {
        /// <summary>
        /// The adapter.
        /// </summary>
        private readonly AdapterConfig adapter;

        /// <summary>
        /// Initializes a new instance of the <see cref="PerAdapterCmds"/> class.
        /// </summary>
        /// <param name="config">Adapter for which we are building commands for.</param>
        /// <param name="level">CmdInterpretor level object for the commands.</param>
        public PerAdapterCmds(AdapterConfig config, CmdLevel level)
        {
            this.adapter = config;
            AddPerAdapterCommands(level);
        }

        /// <summary>
        /// Sets up all the commands we are going to give the user for a particular network adapter.
        /// </summary>
        /// <param name="root">The root menu for the specific adapter commands level that we will create.</param>
        private void AddPerAdapterCommands(CmdLevel root)
        {
            /* Create a module level for each network adapter - just an easy way to group them. */
            string levelName = this.adapter.Id.ToString();
            // The level is named after the adapter id, so each adapter gets its own subdirectory
            // under the given root.
            CmdLevel cmdLevel = new CmdLevel(levelName, levelName + " adapter setup");
            root.AddCmd(cmdLevel);

            // Add each command to the module level commands...

            // Show the adapter configuration.
            cmdLevel.AddCmd(new Cmd("SHOW", "Show adapter configuration.", ShowConfig));

            // Show the WMI info.
            cmdLevel.AddCmd(new Cmd("WMI", "Show WMI data for adapter.", ShowWmi));

            // These commands act on the adapter straight away. Each setter only runs once its
            // argument has been read.
            cmdLevel.AddCmd(new Cmd("FIXED", "Set interface Fixed addressing mode.", SetFixed));
            cmdLevel.AddCmd(new Cmd("DHCP", "Set interface DHCP addressing mode.", SetDhcp));
            // The IP command takes a single address argument. The adapter config handles any
            // checks on it.
            cmdLevel.AddCmd(new Cmd("IP", "Set interface fixed IP address.", 
                SetFixedIpAddress, new MandatoryArgument("ipaddr", "Fixed IP address.")));
            // DNS takes a list of addresses separated by spaces. A missing argument clears the
            // list.
            cmdLevel.AddCmd(new Cmd("DNS", "Set or clear interface DNS server addresses. ", 
                SetFixedDns, new OptionalArgument("dnsaddrs", "DNS addresses separated by spaces, or leave blank for clear")));
            // MASK requires an argument, while GATEway may be left blank to clear the gateway.
            cmdLevel.AddCmd(new Cmd("MASK", "Set interface subnet mask.", 
                SetFixedMask, new MandatoryArgument("netmask", "Netmask address.")));
            cmdLevel.AddCmd(new Cmd("GATEway", "Set or clear default gateway (route) for interface.", 
                SetFixedGateway, new OptionalArgument("gateway", "default gateway address, or leave blank for clear.")));
            // Any value above zero means on. Zero or a negative value means off.
            cmdLevel.AddCmd(new Cmd("ENABLE", "Set Interface On/Off state.",
                SetAdapterEnabled, new MandatoryArgument("state", "State of interface (0 or 1).")));

            // Restart the network adapter.
            cmdLevel.AddCmd(new Cmd("RESTARTDEV", "Restart adapter.", RestartNic));

            // RESTARTUSBHUB is registered for every adapter. It checks at run time whether the
            // adapter is on USB.
            cmdLevel.AddCmd(new Cmd("RESTARTUSBHUB", "Restart adapter USB hub, if a USB adapter.", RestartNicHub));
        }

        /// <summary>
        /// Show the configuration for user.
        /// </summary>
        private void ShowConfig()
        {
            this.adapter.WriteConfigToConsole();
        }

        /// <summary>
        /// Show the WMI information.
        /// </summary>
        private void ShowWmi()
        {
            this.adapter.WriteWmiInfoToConsole();
        }

        /// <summary>
        /// Set IP address mode to fixed.
        /// </summary>
        private void SetFixed()
        {
            // Passing null for both values switches the mode without giving a new address or mask.
            this.adapter.SetFixedMode(null, null);
        }

        /// <summary>
        /// Sets IP Address mode DHCP.
        /// </summary>
        private void SetDhcp()
        {
            this.adapter.SetDhcpMode();
        }

        /// <summary>
        /// Sets the fixed ip address.
        /// </summary>
        /// <param name="values">The user entered ip address.</param>
        private void SetFixedIpAddress(UserArgumentValues values)
        {
            string ipAddr;
            if (values.GetValueForArgument("ipaddr", out ipAddr))
            {
                Console.WriteLine("Setting fixed IP address " + ipAddr);
                this.adapter.SetFixedIpAddress(ipAddr);
            }
        }

        /// <summary>
        /// Sets the fixed DNS addresses.
        /// </summary>
        /// <param name="values">The user entered dns addresses.</param>
        private void SetFixedDns(UserArgumentValues values)
        {
            string addrs;
            if (values.GetValueForArgument("dnsaddrs", out addrs))
            {
                Console.WriteLine("Setting DNS addresses {0}", addrs);
                // Each space splits the text, so two spaces in a row give an empty entry in the
                // array.
                this.adapter.SetFixedDns(addrs.Split(' '));
            }
            else
            {
                // An array holding one empty string asks the adapter config to clear the DNS
                // servers.
                this.adapter.SetFixedDns(new[] { "" });
            }
        }

        /// <summary>
        /// Sets the fixed netmask.
        /// </summary>
        /// <param name="values">The user entered netmask.</param>
        private void SetFixedMask(UserArgumentValues values)
        {
            string mask;
            if (values.GetValueForArgument("netmask", out mask))
            {
                // Spaces are removed so that an entry such as "255. 255.255.0" still reads as one
                // dotted mask.
                mask = mask.Replace(" ", string.Empty);
                Console.WriteLine("Setting netmask {0}", mask);
                this.adapter.SetFixedNetmask(mask);
            }
        }

        /// <summary>
        /// Sets the fixed gateway.
        /// </summary>
        /// <param name="values">The user entered gateway address.</param>
        private void SetFixedGateway(UserArgumentValues values)
        {
            string gw;
            if (values.GetValueForArgument("gateway", out gw))
            {
                gw = gw.Replace(" ", string.Empty);
                Console.WriteLine("Setting gateway {0}", gw);
                this.adapter.SetFixedGateway(gw);
            }
            else
            {
                // No gateway argument means the gateway is cleared rather than left as it was.
                this.adapter.ClearGateway();
            }
        }

        /// <summary>
        /// Sets the adapter enabled state.
        /// </summary>
        /// <param name="values">The user entered enabled/disabled state.</param>
        private void SetAdapterEnabled(UserArgumentValues values)
        {
            int state;
            if (values.GetInt32ValueForArgument("state", out state))
            {
                Console.WriteLine("Setting interface state to {0}", state);
                // Any value above zero enables the adapter. Zero or a negative value disables it.
                this.adapter.SetAdapterEnabled(state > 0);
            }
        }

        /// <summary>
        /// Restart the network adapter's USB hub.
        /// </summary>
        private void RestartNicHub()
        {
            // The test is case-sensitive and checks for "USB" anywhere in the PnP id.
            if (this.adapter.PnpDeviceId.Contains("USB"))
            {
                Console.WriteLine("Restarting hub, please wait.");
                // Restarts the fixed device id given here, not a hub worked out from this
                // adapter's own PnP id.
                ConfigDspAdapter.RestartAdapter(@"USB\VID_2109&PID_2811\");
                Console.WriteLine("OK.");
            }
            else
            {
                Console.WriteLine("Command not available");
            }
        }

        /// <summary>
        /// Restart the network adapter.
        /// </summary>
        private void RestartNic()
        {
            // Without a PnP id there is nothing to restart, so the command stops here.
            if (string.IsNullOrWhiteSpace(this.adapter.PnpDeviceId))
            {
                Console.WriteLine("Device PNP ID is not available.");
                return;
            }

            Console.WriteLine("Restarting adapter, please wait.");
            ConfigDspAdapter.RestartAdapter(this.adapter.PnpDeviceId);
            Console.WriteLine("OK.");
        }
    }
}
