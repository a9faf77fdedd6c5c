/*
 * Builds the top-level network console commands. It finds or creates the Network level and adds an
 * adapters level with INFO and CHECK. It then registers per-adapter commands for each configured
 * adapter and, when present, the Solsa LAN diagnostic commands.
 */
using System;
using PRIRORA.CmdInterp;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Root commands, each platform must provide this to perform
    /// initial network commands setup. 
    /// </summary>
    public class RootCmds
    {
        private readonly NetworkAdapters networkAdapters;

        public RootCmds()
        {
            networkAdapters = NetworkAdapters.Instance;
            // FindOrAddLevel reuses the Network level if one is already registered.
            CmdLevel parentLevel = Interp.Instance.FindOrAddLevel("Network", "Network commands.");
            var adaptersCmds = new CmdLevel("ADapters", "Network adapter(s)");
            parentLevel.AddCmd(adaptersCmds);
            adaptersCmds.AddCmd(new Cmd("INFO", "Show all adapters", ShowAllAdapters));
            adaptersCmds.AddCmd(new Cmd("CHECK", "Force a check for adapter settings changes", ForceCheck));
            foreach (var netAdapterId in Enum.GetValues(typeof(NetAdapterId)))
            {
                var config = networkAdapters.GetAdapterConfig((NetAdapterId)netAdapterId);

                // Ids with no configuration get no command branch.
                if (config != null)
                {
                    // The instance is not stored. Constructing it registers the commands, and its
                    // bound handlers keep it reachable.
                    var pc = new PerAdapterCmds(config, adaptersCmds);
                }
            }

            SolsaAdapterUtils solsaLanAdapters = networkAdapters.SolsaAdapters;
            if (solsaLanAdapters != null)
            {
                var solsaCmd = new SolsaLanDiagCmds(adaptersCmds, solsaLanAdapters);
            }
        }

        private void ShowAllAdapters()
        {
            foreach (var netAdapterId in Enum.GetValues(typeof(NetAdapterId)))
            {
                var config = networkAdapters.GetAdapterConfig((NetAdapterId)netAdapterId);
                if (config != null)
                {
                    // Prints each configuration through its ToString.
                    Console.WriteLine(config);
                }
            }
        }

        private void ForceCheck()
        {
            SettingsChangeWatcher.Instance.ForceCheckForSettingsChanges();
        }
    }
}
