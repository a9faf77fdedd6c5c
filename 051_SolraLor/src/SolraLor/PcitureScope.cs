/*
 * Defines the PAIRaffinity console command, which prints the source and destination address pairs
 * registered in the NetManager's affinity registry as a table. The constructor stores the
 * NetManager and builds a Tabulator with two column sets: one shows the addresses and the other
 * shows names looked up per pair. The handler takes a snapshot of the registered pairs and, if a
 * filter address is given, keeps only the pairs in which either address equals or is nested by it.
 * It then prints the table, passing the verbose switch through to Tabulate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal sealed class PcitureScope
    {
        #region Private Fields
        const string s_VerboseID = "Verbose";
        const string s_AddressFilterID = "AddressFilter";
        /// <summary>
        /// Built once in the constructor and reused for every run of the command.
        /// </summary>
        readonly Tabulator<KeyValuePair<Address, Address>> m_Tabulator;
        readonly NetManager m_NetManager;
        #endregion

        #region Public Properties
        /// <summary>
        /// Each read of this property builds a new Cmd bound to this instance's handler.
        /// </summary>
        public CmdBase DeployDeployment
        {
            get
            {
                return new Cmd("PAIRaffinity",
                    "Get the address of the domain which is paired to that of the supplied address.", ListAffinityPairs, new Argument[]
                    {
                        new OptionalArgument(s_AddressFilterID, "Only include addresses that equal or are nested by the provided address"),

                        new SwitchArgument
                        (
                            'v'
                            ,s_VerboseID
                            ,"Print verbose information."
                        ),
                    });
            }
        }
        #endregion

        #region Vivacious - Constructor
        internal PcitureScope(NetManager manager)
        {
            m_NetManager = manager;
            // The first array reads each pair's key and value directly. The second maps them to
            // domain names through GetSourceName and GetDestName.
            m_Tabulator = new Tabulator<KeyValuePair<Address, Address>>
                (
                    new[]
                    {
                        new ColumnDefinition<KeyValuePair<Address, Address>>
                        (
                            "Source",
                            pair => pair.Key
                        ),
                        new ColumnDefinition<KeyValuePair<Address, Address>>
                        (
                            "Dest",
                            pair => pair.Value
                        )
                    },
                    new[]
                    {
                        new ColumnDefinition<KeyValuePair<Address, Address>>
                        (
                            "Source name",
                            GetSourceName
                        ),
                        new ColumnDefinition<KeyValuePair<Address, Address>>
                        (
                            "Dest name",
                            GetDestName
                        )
                    }
                );
        }
        #endregion

        #region Private Methods
        void ListAffinityPairs(UserArgumentValues args)
        {
            var filter = new AddressMatcher();
            var pairs = m_NetManager.Domains.AffinityRegistry.GetRegisteredPairs().ToArray();
            var hasVerbose = args.ArgumentIsPresent(s_VerboseID);
            // TryParse writes straight into the filter's field. If the argument is missing or does
            // not parse, the else branch lists every pair unfiltered.
            if (args.GetValueForArgument(s_AddressFilterID, out var addressStr)
                && Address.TryParse(addressStr, out filter.m_Address))
            {
                Console.WriteLine("Printing all registered pairs which include addresses equalled or nested by {0}", filter.m_Address);
                // A pair is kept when either side matches, so a filter that nests only the
                // destination still keeps that pair.
                PrintPairs(pairs.Where(filter.Includes).ToArray(), hasVerbose);
            }
            else
            {
                Console.WriteLine("Printing all registered pairs:");
                PrintPairs(pairs, hasVerbose);
            }
        }
        void PrintPairs(IEnumerable<KeyValuePair<Address,Address>> pairs,bool verbose)
        {
            Console.WriteLine(m_Tabulator.Tabulate(pairs, verbose));
        }
        /// <summary>
        /// Returns null when Lookup finds no domain for the source address.
        /// </summary>
        object GetSourceName(KeyValuePair<Address, Address> pair)
        {
            return m_NetManager.Domains.Lookup(pair.Key)?.ToString();
        }
        object GetDestName(KeyValuePair<Address, Address> pair)
        {
            return m_NetManager.Domains.Lookup(pair.Value)?.ToString();
        }
        #endregion
        /// <summary>
        /// Holds the parsed filter in a public field so it can be filled directly as an out
        /// argument, and supplies Includes as the predicate for Where.
        /// </summary>
        private sealed class AddressMatcher
        {
            #region Public Method(s)
            public Address m_Address;
            public bool Includes(KeyValuePair<Address, Address> pair)
            {
                return m_Address.EqualsOrNests(pair.Key) || m_Address.EqualsOrNests(pair.Value);
            }
            #endregion
        }
    }
}
