using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Builds the Network/ADapters command tree, with a level for each adapter that has a config.
    /// </summary>
    public class RootCmds
    {
        private readonly NetworkAdapters adapters;

        public RootCmds()
        {
            this.adapters = Singleton<NetworkAdapters>.Instance;
            CmdLevel networkDir = Singleton<Interp>.Instance.FindOrAddLevel("Network", "Network commands.");
            // The mixed case in "ADapters" follows the same pattern as "LanLIST" and "GATEway"
            // elsewhere in these commands.
            CmdLevel adapterSubDir = new CmdLevel("ADapters", "Network adapter(s)");

            // Info, settings all adapters.
            adapterSubDir.AddCmd(new Cmd("INFO", "Show all adapters", InfoAllAdapters));

            // Forces a check for changes.
            adapterSubDir.AddCmd(new Cmd("CHECK", "Force a check for adapter settings changes", ForceCheckSettings));

            // Lan list of all adapters other than embedded devices.
            if (!ProcessUtil.HasEmbeddedNetworkHardware)
            {
                // The LAN listing and selection commands are left out on hardware with embedded
                // network devices.
                adapterSubDir.AddCmd(new Cmd("LanLIST", "List available LAN adapters.", ShowLanAdapters));

                // Lan set.
                adapterSubDir.AddCmd(new Cmd("LanSET", 
                    "Set the LAN adapter index to use on next boot.", 
                    PickLanAdapter, 
                    new MandatoryArgument("index", "Index of adapter shown in LANLIST")));
            }

            /* Add adapter specific commands which are summarized into a level specific for each
               adapter - for example (network) ADapter ETH0 <adapter command>. The summary directory
               was added to keep root directory from being cluttered with a ton of less used commands. */
            networkDir.AddCmd(adapterSubDir);
            // Every value of NetAdapterId is tried. Adapters with no config get no command level.
            foreach (NetAdapterId adapterId in Enum.GetValues(typeof(NetAdapterId)))
            {
                var adapterConfig = this.adapters.GetAdapterConfig(adapterId);
                if (adapterConfig != null)
                {
                    // The constructor registers the commands with the level, so the object itself
                    // is not kept.
                    new PerAdapterCmds(adapterConfig, adapterSubDir);
                }
            }
        }

        private void PickLanAdapter(UserArgumentValues argument)
        {
            int index;
            // The index must be within the available names. Anything else, including input that is
            // not a number, prints "Bad argument!".
            if (argument.GetInt32ValueForArgument("index", out index) && index >= 0
                && index < this.adapters.SolsaAdapters.AvailableAdapterNames.Count())
            {
                string lan = this.adapters.SolsaAdapters.AvailableAdapterNames[index];
                Console.WriteLine("Set adapter " + lan);
                // The chosen name is saved for the next boot and does not change the adapter in
                // use now.
                this.adapters.SolsaAdapters.SaveCurrentSolsaAdapterName(lan);
            }
            else
            {
                Console.WriteLine("Bad argument!");
            }
        }

        private void ShowLanAdapters()
        {
            int count = this.adapters.SolsaAdapters.AvailableAdapterNames.Count();
            for (int index = 0; index < count; index++)
            {
                Console.WriteLine("{0}: {1}", index, this.adapters.SolsaAdapters.AvailableAdapterNames[index]);
            }

            // The detected and saved names are printed only when at least one adapter is listed.
            if (count > 0)
            {
                Console.WriteLine();
                Console.WriteLine("Current detected adapter: {0}", this.adapters.SolsaAdapters.DetectedAdapterName);
                Console.WriteLine("Current saved adapter: {0}", this.adapters.SolsaAdapters.CurrentSavedAdapterName);
            }
        }

        private void InfoAllAdapters()
        {
            foreach (NetAdapterId adapterId in Enum.GetValues(typeof(NetAdapterId)))
            {
                AdapterConfig config = this.adapters.GetAdapterConfig(adapterId);
                if (config != null)
                {
                    // This relies on the ToString of AdapterConfig for its output.
                    Console.WriteLine(config);
                }
            }
        }

        private void ForceCheckSettings()
        {
            // This forces a check of ip/hw settings to see if anything is changing. 
            Singleton<SettingsChangeWatcher>.Instance.ForceCheckForSettingsChanges();
        }
    }
}
