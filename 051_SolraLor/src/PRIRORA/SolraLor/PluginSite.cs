/*
 * Assembles the CONNections command level, whose commands query connections on the network. The
 * constructor creates two providers: one gets the NetManager, the dynamic ports registry and the
 * terminals printer, and the other gets only the NetManager. It adds the command each provider
 * exposes, and ChangeOptions returns the populated level. The two public constants hold hint text
 * describing the accepted address and host formats.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.SolraLor
    {
    /// <summary>
    /// CLI site for SolraLor.
    /// </summary>
    internal class PluginSite
        {
        /// <summary />
        public const string rootVersion = "(dot-separated, numerical address OR domain name)";

        /// <summary />
        public const string rootKeywords = "(numerical Host ID OR a name string)";

        /// <summary />
        private readonly CmdLevel generatorCache = new CmdLevel("CONNections", "Commands that interrogate connections on the network.");


        /// <summary />
        /// <param name="solraLorInfra"  />
        /// <param name="dynamicPortsRegistry"  />
        /// <param name="tdp"  />
        internal PluginSite(NetManager solraLorInfra, DynamicPortsRegistry dynamicPortsRegistry, TerminalsPrinter tdp)
            {
            // Add new command levels
            SymbolProvider symbols = new SymbolProvider(solraLorInfra, dynamicPortsRegistry, tdp);
            // Commands are added in construction order: the SymbolProvider command first, then the
            // MemorySettings one.
            generatorCache.AddCmd(symbols.GenerateSolution);
            MemorySettings memConnectionSettings = new MemorySettings(solraLorInfra);
            generatorCache.AddCmd(memConnectionSettings.ProcessTemplate);
            }

        /// <summary>
        /// Gets the connections command level.
        /// </summary>
        public CmdBase ChangeOptions
            {
            get
                {
                // Returns the same level instance on every read, so it always carries the commands
                // added in the constructor.
                return generatorCache;
                }
            }
        }
    }
