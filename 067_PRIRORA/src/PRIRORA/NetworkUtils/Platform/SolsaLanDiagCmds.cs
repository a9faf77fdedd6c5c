/*
 * Registers two console commands under a parent command level. One lists the LAN adapter names
 * that SolsaAdapterUtils reports as available, and the other saves one of them by its list index
 * as the adapter to use.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;

namespace PRIRORA.NetworkUtils.Platform
{
    public class SolsaLanDiagCmds
    {
        public SolsaLanDiagCmds(CmdLevel parent, SolsaAdapterUtils utils)
        {
            adapterUtils = utils;
            const string leading = "Lan";
            parent.AddCmd(new Cmd(leading + "LIST", "List available LAN adapters.", Lans));
            parent.AddCmd(new Cmd(leading + "SET", "Set the LAN adapter index to use on next boot.", ChangeLan, new MandatoryArgument("index", "Index of adapter shown in LANLIST")));
        }
        /// <summary>
        /// The index must parse as an integer in the range 0 to count − 1. For example, with three
        /// adapters, an index of 3 or -1 prints "Bad argument!" and nothing is saved.
        /// </summary>
        private void ChangeLan(UserArgumentValues uadv)
        {
            int adapterIndex;
            if (uadv.GetInt32ValueForArgument("index", out adapterIndex) && adapterIndex >= 0 && adapterIndex < adapterUtils.AvailableAdapterNames.Count())
            {
                var adapterName = adapterUtils.AvailableAdapterNames[adapterIndex];
                Console.WriteLine("Set adapter " + adapterName);
                adapterUtils.SaveCurrentSolsaAdapterName(adapterName);
            }
            else
                Console.WriteLine("Bad argument!");
        }
        /// <summary>
        /// Indices are printed in the same order that ChangeLan uses to look them up. When no
        /// adapters are available, nothing is printed, including the detected and saved adapter
        /// names.
        /// </summary>
        private void Lans()
        {
            var count = adapterUtils.AvailableAdapterNames.Count();
            for (var i = 0; i < count; i++)
                Console.WriteLine("{0}: {1}", i, adapterUtils.AvailableAdapterNames[i]);
            if (count > 0)
            {
                Console.WriteLine();
                Console.WriteLine("Current detected adapter: {0}", adapterUtils.DetectedAdapterName);
                Console.WriteLine("Current saved adapter: {0}", adapterUtils.CurrentSavedAdapterName);
            }
        }
        private readonly SolsaAdapterUtils adapterUtils;
    }
}
