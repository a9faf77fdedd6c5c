/*
 * Registers a DOMAIN console command that prints domain information and can rename a domain,
 * change its network status, or list domains nested below it. PrintDomainInfo resolves the
 * optional domain argument to an address and fetches its Domain. It then acts on the first switch
 * present, in the fixed order name, status, recursion, and returns after that one action. With
 * none of these switches it prints the domain verbosely. With no domain argument it lists every
 * host in the SaveClient table as top-level domains. The nested ToolboxService carries the
 * verbose-or-summary choice into the per-domain print callback used with List.ForEach.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    class StreamInfo
    {
        /// <summary>
        /// Read both here and by the nested ToolboxService through its parent reference.
        /// </summary>
        readonly NetManager _netManager;

        public StreamInfo(NetManager netManager,
                          CmdLevel consoleInterpreter)
        {
            _netManager = netManager;

            // verbose is a SwitchArgument with no value, so only its presence is tested, through
            // ArgumentIsPresent, and only on the recursion path.
            consoleInterpreter.AddCmd(new Cmd("DOMAIN",
                                                             "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                                                             PrintDomainInfo,
                                                             new Argument[]
                                                             {
                                                                 new OptionalArgument("domain",
                                                                                    "Domain to show info about ('{0}' for local host) {1}",
                                                                                    Host.EnableReference,
                                                                                    "(dot-separated, numerical address OR domain name)"),
                                                                 new SwitchValueArgument('n',
                                                                                        "name",
                                                                                        "Name to set the domain to"),
                                                                 new SwitchValueArgument('s',
                                                                                        "status",
                                                                                        "Status to set the domain to ('online' or 'offline')"),
                                                                 new SwitchValueArgument('r',
                                                                                        "recursion",
                                                                                        "Display sub-domains to a given number of recursions (positive number)"),
                                                                 new SwitchArgument('v',
                                                                                     "verbose",
                                                                                     "Display all information instead of a summary; only observed when used with 'recursive' switch")
                                                             }));
        }


        void PrintDomainInfo(UserArgumentValues argsDB)
        {
            // SaveClient is read once into this local, which supplies Domains for the recursive
            // listing and Hosts for the top-level list.
            NetTable currentNetTable = _netManager.SaveClient;

            try
            {
                string domainStr;
                if (argsDB.GetValueForArgument("domain", out domainStr))
                {
                    // An empty domain string skips the numeric pre-check and goes straight to
                    // Resolve.
                    if (domainStr.Length > 0)
                    {
                        Address address;
                        // Text starting with a digit is treated as a numeric address and must pass
                        // Address.TryParse; if it fails, it is reported as an unresolvable
                        // address. Text starting with a letter skips this check.
                        if (Char.IsDigit(domainStr[0]) && !Address.TryParse(domainStr, out address))
                        {
                            Console.WriteLine(
                                "Unable to resolve address '{0}'", domainStr);
                            return;
                        }
                    }

                    // A fully masked result means the name or address did not resolve.
                    Address domainAddress = _netManager.Resolve(new DomainName(domainStr));

                    if (domainAddress.IsFullyMasked)
                    {
                        Console.WriteLine("Unable to resolve domain '{0}'",
                                          domainStr);
                        return;
                    }

                    // A resolved address may still have no Domain object, and that null case gets
                    // its own message.
                    Domain domain = _netManager.GetDomain(domainAddress);
                    
                    if (domain == null)
                    {
                        Console.WriteLine("Failed to find domain with address '{0}'",
                                          domainAddress);
                        return;
                    }

                    
                    {
                        string name;
                        if (argsDB.GetValueForArgument("name", out name))
                        {
                            // The name is written and then read back. If the stored name differs
                            // from the requested one, the failure message is printed along with
                            // the name actually stored.
                            domain.Name = name;
                            string newName = domain.Name;

                            Console.WriteLine(newName == name
                                                  ? "Set domain '{0}' name to {1}"
                                                  : "Failed to set domain '{0}' name to {1}",
                                              domain,
                                              newName);

                            // Returning here limits each call to one action, so status or
                            // recursion switches given alongside name are ignored.
                            return;
                        }
                    }


                    {
                        NetworkStatus status;
                        if (argsDB.GetEnumValueForArgument("status", out status))
                        {
                            // Same write-then-read check as for the name, comparing the enum
                            // values.
                            domain.NetStatus = status;
                            NetworkStatus newStatus = domain.NetStatus;
                                            
                            Console.WriteLine(newStatus == status
                                                  ? "Set domain '{0}' status to {1}"
                                                  : "Failed to set domain '{0}' status to {1}",
                                              domain,
                                              status);

                            return;
                        }
                    }


                    {
                        string recursion;
                        if (argsDB.GetValueForArgument("recursion", out recursion))
                        {
                            // The flag is chosen once for the whole listing. The single-domain
                            // print at the end always uses Verbose regardless of this switch.
                            var helper =
                                new ToolboxService(flags: argsDB.ArgumentIsPresent("verbose")
                                                   ? DecoratedStringFlags.Verbose
                                                   : DecoratedStringFlags.None,
                                                   parent: this);
                        #region  Create List
                            // uint.Parse throws on text such as "-1" or "two", and the outer catch
                            // turns that into "Encountered error".
                            var recursionCount = uint.Parse(recursion);

                            // ToList materialises the nested domains so their count can be printed
                            // before the entries.
                            var list =
                                currentNetTable.Domains
                                    .NestedWithin(address: domainAddress,
                                                  recursions: (int)recursionCount)
                                    .ToList();
                        #endregion // Create List


                            Console.WriteLine("\nGot {0} records:\n", list.Count);

                            // ReduceSelection matches Action<Domain>, so each listed domain is
                            // printed by the helper with the chosen flags.
                            list.ForEach(helper.ReduceSelection);

                            return;
                        }

                    }


                    // Reached only when none of name, status or recursion was supplied.
                    Console.WriteLine("\n{0}",
                                      domain.ToDecoratedString(networkAccess: _netManager,
                                                               flags: DecoratedStringFlags.Verbose));
                }
                else
                {
                    Console.WriteLine("\nTop level domains:\n");

                    // Each host in the table is printed verbosely as a top-level domain.
                    foreach (Host host in currentNetTable.Hosts)
                    {
                        Console.WriteLine(host.ToDecoratedString(_netManager,
                                                                 DecoratedStringFlags.Verbose));
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from parsing, resolving, the setters or printing are printed by
                // message and not rethrown.
                Console.WriteLine("Encountered error: {0}",
                                  e.Message);
            }
        }

        /// <summary>
        /// Helper for <see cref="StreamInfo"/>.
        /// </summary>
        sealed class ToolboxService
        {
            /// <summary>
            /// Fixed at construction, so every ReduceSelection call in one listing prints at the
            /// same detail level.
            /// </summary>
            readonly DecoratedStringFlags _flags;
            /// <summary>
            /// A nested class may read the parent's private members, which is how ReduceSelection
            /// reaches the NetManager.
            /// </summary>
            readonly StreamInfo _parent;
        
            public ToolboxService(DecoratedStringFlags flags,
                               StreamInfo parent)
            {
                _flags = flags;
                _parent = parent;
            }

            public void ReduceSelection(Domain obj)
            {
                // Prints one domain per call, decorated with the parent's NetManager and the
                // stored flags.
                Console.WriteLine(obj.ToDecoratedString(_parent._netManager, _flags));
            }
        }
    }
}
