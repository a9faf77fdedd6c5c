/*
 * Implements a "Domain" console command that lists or edits the network domains known to the
 * NetManager. ExecuteDomainCommand reads the switches and then takes one of three paths. With no
 * domain argument it lists either aliased or top level domains. With a domain and -n it renames
 * that domain. Otherwise it prints the domain, optionally with its sub-domains down to a recursion
 * depth. The -s status filter applies on every listing path, and on the aliased and single-domain
 * paths -p replaces the domain printout with a per-domain parameter dump.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

namespace PRIRORA.SolraLor
{
    internal sealed class ConnectionQueue
    {
        /// <summary>
        /// The public constants double as the long switch names, so renaming one changes what users
        /// must type.
        /// </summary>
        private const string DomainArgName = "domain";
        private const string NameArgName = "name";
        public const string parentCategory = "status";
        public const string optionsList = "recursion";
        public const string messageCollection = "verbose";
        public const string parentLock = "aliases";
        public const string idCache = "parameters";

        private readonly NetManager netManager;
        /// <summary>
        /// Built once in the constructor from the same NetManager and reused by every listing.
        /// </summary>
        private readonly DomainsPrinter domainsPrinter;

        internal ConnectionQueue(NetManager netManager)
        {
            this.netManager = netManager;
            domainsPrinter = new DomainsPrinter(this.netManager);
        }

        public CmdBase OpenAssembly
        {
            get
            {
                // A new Cmd is created on each read of OpenAssembly, bound to this instance's
                // handler; the status switch's help lists the NetworkStatus names joined by
                // commas.
                return new Cmd("Domain",
                            "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                            ExecuteDomainCommand,
                            new OptionalArgument(DomainArgName, "Domain to show info about ('{0}' for local host) {1}.", Host.ChangeControl,
                                            "(dot-separated, numerical address OR domain name)"),
                            new SwitchValueArgument('n', NameArgName, "Name to set the domain to."),
                            new SwitchValueArgument (
                                's',
                                parentCategory,
                                "Net status to filter by: {0}.",
                                Enum.GetNames(typeof(NetworkStatus)).AsString(false, false, ",")),
                            new SwitchValueArgument ('r', optionsList, "Display sub-domains to a given number of recursions (positive number)."),
                            new SwitchArgument ('v', messageCollection, "Display verbose information instead of a summary."),
                            new SwitchArgument ('a', parentLock, "Display only domains that have aliases."),
                            new SwitchArgument ('p', idCache, "Display parameters of the domains rather than the domains themselves.")
                           );
            }
        }

        private void ExecuteDomainCommand(UserArgumentValues args)
        {
            try
            {
                // These flags are read up front because more than one of the paths below uses
                // them.
                bool verbose = args.ArgumentIsPresent(messageCollection);
                bool parameters = args.ArgumentIsPresent(idCache);

                // When no -s value is obtained, netStatus stays null, and every listing method
                // treats null as "no status filter".
                NetworkStatus? netStatus = args.GetEnumValueForArgument(parentCategory, out NetworkStatus ns) ? ns : (NetworkStatus?)null;

                if (!args.GetValueForArgument(DomainArgName, out string dName))
                {
                    // No domain name provided - print top level domains...
                    
                    if (args.ArgumentIsPresent(parentLock))
                    {
                        // -a is consulted only on this branch, so it has no effect when a domain
                        // argument is given.
                        PrintAliasedDomains(parameters, verbose, netStatus);
                    }
                    else
                    {
                        PrintTopLevelDomains(verbose, netStatus);
                    }
                    return;
                }

                // SplitToolbox prints its own error for text it cannot resolve, so a null result
                // just ends the command.
                Domain domain = OutlineStack.SplitToolbox(dName, this.netManager);
                if (domain == null)
                {
                    return;
                }

                // Renaming takes precedence: with -n the display switches are ignored and only the
                // result line is printed.
                if (args.GetValueForArgument(NameArgName, out string newName))
                {
                    SetDomainName(domain, newName);
                    return;
                }

                PrintDomain(domain, args, parameters, verbose, netStatus);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }

        private void PrintAliasedDomains(bool showParameters, bool verbose, NetworkStatus? netStatus)
        {
            // Keeps domains whose Aliasing differs from Domain.NoAlias and, if a status was given,
            // whose NetStatus matches it. The result is materialised once so the count and the
            // printout use the same set.
            Domain[] domains = (from Domain domain in netManager.Table.AllDomains where domain.Aliasing != Domain.NoAlias where netStatus == null || domain.NetStatus == netStatus.Value select domain).ToArray();
            int num = domains.Length;
            if (num == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            if (showParameters)
            {
                Console.WriteLine(string.Format("Querying parameters at {0} aliased domains...", num));
                PrintParameters(domains, verbose);
                return;
            }

            Console.WriteLine(string.Format("All aliased domains ({0} in total):", num));
            domainsPrinter.Print(domains, verbose);
        }

        private void PrintTopLevelDomains(bool verbose, NetworkStatus? netStatus)
        {
            // This listing starts from Table.Hosts rather than AllDomains and has no -p handling;
            // the status filter is added only when one was given.
            Host[] value = this.netManager.Table.Hosts;
            if (netStatus != null)
            {
                value = value.Where((Host tLD) => tLD.NetStatus == netStatus.Value).ToArray();
            }
            Console.WriteLine($"Top level domains ({value.Length} in total):");
            domainsPrinter.Print(value, verbose);
        }

        private void PrintDomain(Domain domain, UserArgumentValues args, bool showParameters, bool verbose, NetworkStatus? netStatus)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(args != null);

            int? recursionDepth;
            // Without -r only the domain itself is printed. The -r text goes through uint.Parse,
            // so input such as "-1" or "x" throws, and ExecuteDomainCommand's catch reports it.
            if (!args.GetValueForArgument(optionsList, out string recursions))
            {
                recursionDepth = null;
            }
            else
            {
                recursionDepth = (int)uint.Parse(recursions);
            }
            Domain[] array = GetDomainsToPrint(domain, recursionDepth, netStatus);
            // GetDomainsToPrint has already written any message for an empty result; a root that
            // fails the status check prints nothing at all.
            if (array.Length == 0)
            {
                return;
            }

            if (showParameters)
            {
                PrintParameters(array, verbose);
            }
            else
            {
                domainsPrinter.Print(array, verbose);
            }
        }

        private void PrintParameters(Domain[] domains, bool verbose)
        {
            PriroraAssert.Assert(domains != null);
            // One printer serves every domain and is disposed only after the loop ends.
            using (ParametersPrinter parametersPrinter = new ParametersPrinter(netManager))
            {
                foreach (Domain domain in domains)
                {
                    string addr = domain.ToDecoratedString(DecoratedStringFlags.SingleLine);
                    int parameterCount = domain.ParameterCount;
                    // A domain with zero parameters gets a one-line notice instead of a call to
                    // the printer.
                    if (parameterCount == 0)
                    {
                        Console.WriteLine("No parameters at " + addr + ".");
                    }
                    else
                    {
                        Console.WriteLine(string.Format("Parameters at {0} ({1} in total):", addr, parameterCount));
                        parametersPrinter.Print(domain.JoinMethod, verbose);
                    }
                }
            }
        }

        private Domain[] GetDomainsToPrint(Domain root, int? recursionDepth, NetworkStatus? netStatus)
        {
            PriroraAssert.Assert(root != null);

            // A root that fails the status filter yields an empty array even when -r is given, so
            // its sub-domains are never searched.
            if (netStatus != null && root.NetStatus != netStatus.Value)
            {
                return new Domain[0];
            }

            if (recursionDepth == null)
            {
                return new Domain[]
                {
                    root
                };
            }

            // NestedWithin takes, from all domains, those under the root's address up to the given
            // depth; each of them must then pass the status filter on its own.
            Domain[] array = (from domain in DomainEnumerableExtensions.NestedWithin(this.netManager.Table.AllDomains, root.Address, recursionDepth.Value)
                              where netStatus == null || domain.NetStatus == netStatus.Value
                              select domain).ToArray();
            if (array.Length == 0)
            {
                // The count message and the "no domains" message are printed only on the recursive
                // path.
                Console.WriteLine(string.Format("No domains within {0} (recursion depth {1}).",
                                                root.ToDecoratedString(DecoratedStringFlags.SingleLine), recursionDepth));
            }
            else
            {
                Console.WriteLine(string.Format("Got {0} domains.", array.Length));
            }

            return array;
        }

        /// <summary>
        /// The name is read back after it is set; if the stored name differs from the one
        /// requested, the failure message shows the name actually held.
        /// </summary>
        private static void SetDomainName(Domain domain, String newName)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(newName != null);

            domain.Name = newName;
            string nameSet = domain.Name;
            Console.WriteLine(nameSet == newName ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}", domain, nameSet);
        }
    }
}
