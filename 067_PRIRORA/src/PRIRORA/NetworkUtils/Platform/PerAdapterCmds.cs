/*
 * Registers a sub-level of console commands for one network adapter and sends each command to the
 * matching AdapterConfig operation. Constructing the object is what registers the commands. The
 * constructor builds a level named after the adapter id, adds it under the supplied parent level
 * and binds each command to a private handler. Handlers read their arguments from
 * UserArgumentValues, tidy the text where needed and print a confirmation before calling the
 * configuration. The restart commands call ConfigDspAdapter instead.
 */
using PRIRORA.CmdInterp;
using System;
using System.Linq;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Implements per adapter network commands
    /// </summary>
    public class PerAdapterCmds
    {
        /// <summary>
        /// Every handler acts on this one adapter. It is assigned in the constructor before the
        /// commands that use it are registered.
        /// </summary>
        private readonly AdapterConfig adapterConfig;

        /// <summary>
        /// Constructor that builds commands into a supplied 
        /// command level
        /// </summary>
        /// <param name="config">Config object serviced by these commands</param>
        /// <param name="level">Level to add commands to</param>
        public PerAdapterCmds(AdapterConfig config, CmdLevel level)
        {
            adapterConfig = config;
            // Each Cmd receives a delegate bound to this instance, which is how the handlers reach
            // adapterConfig after construction.
            BuildCommands(level);
        }

        /// <summary>
        /// Helper function that builds a command tree
        /// </summary>
        /// <param name="level">Level to add commands to</param>
        private void BuildCommands(CmdLevel level)
        {
            string id = adapterConfig.Id.ToString();
            // The id text serves as both the level name and the start of its help text, so each
            // adapter gets its own command branch.
            var adapterLevel = new CmdLevel(id, id + " adapter setup");
            level.AddCmd(adapterLevel);

            adapterLevel.AddCmd(new Cmd("SHOW", "Show adapter configuration.", ShowConfig));
            adapterLevel.AddCmd(new Cmd("WMI", "Show WMI data for adapter.", ShowWmiData));
            adapterLevel.AddCmd(new Cmd("FIXED", "Set interface Fixed addressing mode.", SetFixedMode));
            adapterLevel.AddCmd(new Cmd("DHCP", "Set interface DHCP addressing mode.", SetDhcpMode));
            // IP and MASK require their argument, while DNS and GATEway take an optional one whose
            // absence means clear.
            adapterLevel.AddCmd(new Cmd("IP", "Set interface fixed IP address.", SetIpAddress,
                new MandatoryArgument("ipaddr", "Fixed IP address.")));
            adapterLevel.AddCmd(new Cmd("DNS", "Set or clear interface DNS server addresses. ", SetDns,
                new OptionalArgument("dnsaddrs", "DNS addresses separated by spaces, or leave blank for clear")));
            adapterLevel.AddCmd(new Cmd("MASK", "Set interface subnet mask.", SetNetmask,
                new MandatoryArgument("netmask", "Netmask address.")));
            adapterLevel.AddCmd(new Cmd("GATEway", "Set or clear default gateway (route) for interface.", SetGateway,
                new OptionalArgument("gateway", "default gateway address, or leave blank for clear.")));
            adapterLevel.AddCmd(new Cmd("ENABLE", "Set Interface On/Off state.", SetEnabled,
                new MandatoryArgument("state", "State of interface (0 or 1).")));
            adapterLevel.AddCmd(new Cmd("RESTARTDEV", "Restart adapter.", RestartDevice));
            adapterLevel.AddCmd(new Cmd("RESTARTUSBHUB", "Restart adapter USB hub, if a USB adapter.", RestartUsbHub));
        }

        /// <summary>
        /// Writes adapter configuration to console
        /// </summary>
        private void ShowConfig()
        {
            adapterConfig.WriteConfigToConsole();
        }

        /// <summary>
        /// Shows interests WMI data
        /// </summary>
        private void ShowWmiData()
        {
            adapterConfig.WriteWmiInfoToConsole();
        }

        /// <summary>
        /// Deploy Fixed addressing mode
        /// </summary>
        private void SetFixedMode()
        {
            adapterConfig.SetFixedMode(null, null);
        }

        /// <summary>
        /// Deploy DHCP addressing mode
        /// </summary>
        private void SetDhcpMode()
        {
            adapterConfig.SetDhcpMode();
        }

        /// <summary>
        /// Deploy fixed address
        /// </summary>
        /// <param name="values"></param>
        private void SetIpAddress(UserArgumentValues values)
        {
            string ipAddr = "";
            // Without a value, nothing is printed or changed.
            if (values.GetValueForArgument("ipaddr", out ipAddr))
            {
                Console.WriteLine("Setting fixed IP address " + ipAddr);
                adapterConfig.SetFixedIpAddress(ipAddr);
            }
        }

        /// <summary>
        /// Set fixed DNS addresses
        /// </summary>
        /// <param name="values"></param>
        private void SetDns(UserArgumentValues values)
        {
            string dnsAddrs = "";
            if (values.GetValueForArgument("dnsaddrs", out dnsAddrs))
            {
                Console.WriteLine("Setting DNS addresses {0}", dnsAddrs);
                adapterConfig.SetFixedDns(dnsAddrs.Split(' '), false);
            }
            else
            {
                // With no argument, one empty entry is passed, which is how this command asks for
                // the DNS list to be cleared.
                adapterConfig.SetFixedDns(new string[] { "" }, false);
            }
        }

        /// <summary>
        /// Set fixed netmask
        /// </summary>
        /// <param name="values"></param>
        private void SetNetmask(UserArgumentValues values)
        {
            string netmask = "";
            if (values.GetValueForArgument("netmask", out netmask))
            {
                netmask = netmask.Replace(" ", string.Empty);
                Console.WriteLine("Setting netmask {0}", netmask);
                adapterConfig.SetFixedNetmask(netmask);
            }
        }

        /// <summary>
        /// Set or remove fixed gateway
        /// </summary>
        /// <param name="values"></param>
        private void SetGateway(UserArgumentValues values)
        {
            string gateway = "";
            if (values.GetValueForArgument("gateway", out gateway))
            {
                gateway = gateway.Replace(" ", string.Empty);
                Console.WriteLine("Setting gateway {0}", gateway);
                adapterConfig.SetFixedGateway(gateway);
            }
            else
            {
                // A missing argument clears the gateway instead of setting one.
                adapterConfig.ClearGateway();
            }
        }

        /// <summary>
        /// Set adapter enabled state
        /// </summary>
        /// <param name="values"></param>
        private void SetEnabled(UserArgumentValues values)
        {
            int state = 0;
            if (values.GetInt32ValueForArgument("state", out state))
            {
                Console.WriteLine("Setting interface state to {0}", state);
                // Any positive integer enables the adapter, and 0 or a negative number disables
                // it. If no integer is obtained for the argument, nothing happens.
                adapterConfig.SetAdapterEnabled(state > 0);
            }
        }

        private void RestartUsbHub()
        {
            // Only adapters whose PNP ID contains "USB" get the hub restart, and the match is case
            // sensitive.
            if (adapterConfig.PnpDeviceId.Contains("USB"))
            {
                Console.WriteLine("Restarting hub, please wait.");
                // Passes this fixed ID string rather than the adapter's own PNP ID.
                ConfigDspAdapter.RestartAdapter("USB\\VID_2109&PID_2811\\");
                Console.WriteLine("OK.");
            }
            else
            {
                Console.WriteLine("Command not available");
            }
        }

        private void RestartDevice()
        {
            // A null, empty or blank PNP ID stops here, since there is no device to address.
            if (String.IsNullOrWhiteSpace(adapterConfig.PnpDeviceId))
            {
                Console.WriteLine("Device PNP ID is not available.");
                return;
            }

            Console.WriteLine("Restarting adapter, please wait.");
            ConfigDspAdapter.RestartAdapter(adapterConfig.PnpDeviceId);
            Console.WriteLine("OK.");
        }
    }
}
