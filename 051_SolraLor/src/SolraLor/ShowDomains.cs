/*
 * Registers a DOMAIN console command that shows one domain, its sub-domains or all hosts, and can
 * rename a domain or change its network status. Without a domain argument it prints every entry of
 * the table's Hosts. With one, it resolves the address and acts on the first of name, status and
 * recursion that is present, in that order, so at most one action runs per call. Each setter is
 * followed by reading the property back, and that read decides which message is printed.
 */
using System;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp;

namespace SolraLor
{    
    class ShowDomains
    {
        readonly PRIRORA.SolraLor.NetManager _netManager;

        public ShowDomains(PRIRORA.SolraLor.NetManager netManager, CmdLevel plugin)
        {
            _netManager = netManager;

            var command = new Cmd("DOMAIN", "Get domain info and set parameters. Provide no arguments to see all top level domains.", Execute,
                                      new OptionalArgument("domain", "Domain to show info about ('{0}' for local host) {1}", PRIRORA.SolraLor.Domains.Host.IncreasePartition, "(dot-separated, numerical address OR domain name)"),
                                      new SwitchValueArgument('n', "name", "Name to set the domain to"),
                                      new SwitchValueArgument('s', "status", "Status to set the domain to ('online' or 'offline')"),
                                      new SwitchValueArgument('r', "recursion", "Display sub-domains to a given number of recursions (positive number)"),
                                      new SwitchArgument('v', "verbose", "Display all information instead of a summary; only observed when used with 'recursive' switch"));

            plugin.AddCmd(command);
        }

        void Execute(UserArgumentValues stuff)
        {
            // The table is read before the try, so an exception from this getter is not caught by
            // the handler below.
            var table = _netManager.DisconnectDisk;
   
            try
            {
                string arg;
                if (stuff.GetValueForArgument("domain", out arg))
                {
                    Address address;

                    // Text that starts with a digit must parse as an Address or the command stops.
                    // The parsed value is not kept, because the next line overwrites address with
                    // the NetManager's resolution.
                    if (arg.Length > 0 && char.IsDigit(arg[0]) && !Address.TryParse(arg, out address))
                    {
                        Console.WriteLine("Unable to resolve address '{0}'", arg);
                        return;
                    }

                    // Names and numeric addresses alike are resolved through a DomainName; a fully
                    // masked result means failure.
                    address = _netManager.Resolve(new DomainName(arg));

                    if (address.IsFullyMasked)
                    {
                        Console.WriteLine("Unable to resolve domain '{0}'", arg);
                        return;
                    }

                    string argName;

                    // Retrieve the domain info
                    var domain = _netManager.GetDomain(address);

                    // A resolved address can still have no domain, which is checked before any
                    // setter is used.
                    if (domain == null)
                    {
                        Console.WriteLine("Failed to find domain with address '{0}'", address);
                        return;
                    }

                    if (stuff.GetValueForArgument("name", out argName))
                    {
                        // The string parameter was given -> set it
                        domain.Name = argName;
                        // Reading the name back detects whether the setter kept the requested
                        // value. On failure the message shows the name actually held, not the
                        // requested one.
                        var namesake = domain.Name;
                        Console.WriteLine(namesake == argName ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}", domain, namesake);
                        return;
                    }

                    // check for status
                    NetworkStatus status;

                    if (stuff.GetEnumValueForArgument("status", out status))
                    {
                        // Set domain status
                        domain.NetStatus = status;
                        // The status is read back the same way; both messages print the requested
                        // status.
                        var result = domain.NetStatus;
                        Console.WriteLine(result == status ? "Set domain '{0}' status to {1}" : "Failed to set domain '{0}' status to {1}", domain, status);
                        return;
                    }

                    // check for recursion
                    string rec;

                    if (stuff.GetValueForArgument("recursion", out rec))
                    {
                        // uint.Parse throws on negative or non-numeric text, and the outer handler
                        // turns that into an error message.
                        var recursion = uint.Parse(rec);

                        // Verbose output is honoured only in this recursive branch; the
                        // single-domain and top-level listings always use Verbose.
                        var flags = stuff.ArgumentIsPresent("verbose") ? 
                                    DecoratedStringFlags.Verbose : 
                                    DecoratedStringFlags.None;

                        // print the sub-domains recursively
                        var results = table.Domains.NestedWithin(address, (int)recursion).ToList();
                        // ToList fixes the results once, so the printed count and the printed
                        // records come from the same list.
                        Console.WriteLine("\nGot {0} records:\n", results.Count);
                        results.ForEach(d => Console.WriteLine(d.ToDecoratedString(_netManager, flags)));

                    }
                    else Console.WriteLine("\n{0}", domain.ToDecoratedString(_netManager, DecoratedStringFlags.Verbose));
                }
                else
                {
                    // Print the top domains
                    Console.WriteLine("\nTop level domains:\n");

                    // The "top level domains" printed are the entries of table.Hosts.
                    foreach (var topLevelDomain in table.Hosts)
                        Console.WriteLine(topLevelDomain.ToDecoratedString(_netManager, DecoratedStringFlags.Verbose));
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("Encountered error: {0}", e.Message);
            }
        }
    }
}
