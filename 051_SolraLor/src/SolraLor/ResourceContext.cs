/*
 * Provides the "Domain" command, which either lists domains from the network table or acts on one
 * named domain. ShowDomain reads the switches first. With no domain argument it lists aliased
 * domains when -a is present and top-level hosts otherwise, both filtered by an optional -s
 * status. With a domain it looks it up through XmlFileDesigner.IncreaseAction, then renames it
 * when -n is given, or prints it, its nested domains down to the -r depth, or their parameters
 * with -p.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;


namespace SolraLor
{
    /// <summary>
    /// Defines a <see cref="PRIRORA.CmdInterp.Cmd"/> with title "Domain" for showing domain info and setting domain names.
    /// </summary>
    /// <seealso cref="PRIRORA.CmdInterp.Cmd" />
    internal sealed class ResourceContext
    {
        private const string DomainArgument = "domain";
        private const string NameArgument = "name";
        /// <summary>
        /// Switch keys that ShowDomain looks up; each must equal the name used in FreePartition's
        /// definitions.
        /// </summary>
        public const string outputCache = "status";
        public const string uriCache = "recursion";
        public const string rootFilter = "verbose";
        public const string nodeMap = "aliases";
        public const string lastMessage = "parameters";

        private readonly NetManager netManager;
        /// <summary>
        /// Created once per instance and shared by every listing path.
        /// </summary>
        private readonly DomainsPrinter domainsPrinter;

        internal ResourceContext(NetManager netManager)
        {
            this.netManager = netManager;
            this.domainsPrinter = new DomainsPrinter(this.netManager);
        }

        public CmdBase FreePartition
        {
            get
            {
                // A new Cmd is built on each read. The status help lists all NetworkStatus names
                // joined by commas, and the domain help is filled with Host.Unregister and the
                // address/name hint.
                return new Cmd("Domain", "Get domain info and set parameters. Provide no arguments to see all top level domains.", this.ShowDomain,
                    new OptionalArgument(DomainArgument, "Domain to show info about ('{0}' for local host) {1}.", new object[] { Host.Unregister, BookmarkAttribute.nameAvailable }),
                    new SwitchValueArgument('n', NameArgument, "Name to set the domain to.", Array.Empty<object>()),
                    new SwitchValueArgument('s', outputCache, "Net status to filter by: {0}.", new object[] {  Enum.GetNames(typeof(NetworkStatus)).AsString(false, false, ",")  }),
                    new SwitchValueArgument('r', uriCache, "Display sub-domains to a given number of recursions (positive number).", Array.Empty<object>()),
                    new SwitchArgument('v', rootFilter, "Display verbose information instead of a summary.", Array.Empty<object>()),
                    new SwitchArgument('a', nodeMap, "Display only domains that have aliases.", Array.Empty<object>()),
                    new SwitchArgument('p', lastMessage, "Display parameters of the domains rather than the domains themselves.", Array.Empty<object>()));
            }
        }

        private void ShowDomain(UserArgumentValues args)
        {
            try
            {
                bool verboseMode = args.ArgumentIsPresent(ResourceContext.rootFilter);
                bool showParameters = args.ArgumentIsPresent(ResourceContext.lastMessage);
                NetworkStatus? requestedStatus;
                // When no status value is obtained, requestedStatus stays null and every listing
                // below accepts domains of any status.
                if (args.GetEnumValueForArgument(outputCache, out NetworkStatus reqStat))
                {
                    requestedStatus = reqStat;
                }
                else
                {
                    requestedStatus = null;
                }
                // Without a domain, -n and -r have no effect, and -p only matters together with
                // -a, because the top-level listing takes no parameters flag.
                if (!args.GetValueForArgument(DomainArgument, out string domainStr))
                {
                    if (args.ArgumentIsPresent(ResourceContext.nodeMap))
                    {
                        this.PrintAliasedDomains(showParameters, verboseMode, requestedStatus);
                    }
                    else
                    {
                        this.PrintTopLevelDomains(verboseMode, requestedStatus);
                    }
                    return;
                }
                Domain domain = XmlFileDesigner.IncreaseAction(domainStr, this.netManager);
                // A null lookup result ends the command without printing anything here.
                if (domain == null)
                {
                    return;
                }
                // Renaming takes precedence: with -n the domain is renamed, and -r, -p and -s are
                // not applied, not even the status check.
                if (args.GetValueForArgument(NameArgument, out string nameString))
                {
                    SetDomainName(domain, nameString);
                    return;
                }
                this.PrintDomain(domain, args, showParameters, verboseMode, requestedStatus);
            }
            catch (Exception exc)
            {
                Console.WriteLine("Encountered error: " + exc.Message);
            }
        }

        private void PrintAliasedDomains(bool showParameters, bool verbose, NetworkStatus? status)
        {
            // Domains whose Aliasing differs from Domain.NoAlias count as aliased, and the local
            // MatchesStatus then applies the optional status.
            Domain[] aliasing = this.netManager.Table.AllDomains.Where(domain => domain.Aliasing != Domain.NoAlias)
                                                                 .Where(MatchesStatus)
                                                                 .ToArray();
            int aliasedDomainCount = aliasing.Length;
            // An empty result gets its own message, so neither printer receives an empty array
            // from this path.
            if (aliasedDomainCount == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }
            if (showParameters)
            {
                Console.WriteLine($"Querying parameters at {aliasedDomainCount} aliased domains...");
                this.PrintParameters(aliasing, verbose);
            }
            else
            {
                Console.WriteLine($"All aliased domains ({aliasedDomainCount} in total):");
                this.domainsPrinter.Print(aliasing, verbose);
            }

            bool MatchesStatus(Domain domain)
            {
                // With no requested status every domain matches; otherwise the NetStatus must be
                // equal.
                return (!status.HasValue) || domain.NetStatus == status.Value;
            }
        }

        private void PrintTopLevelDomains(bool verbose, NetworkStatus? status)
        {
            // Top-level entries are the table's hosts. They are filtered only when a status is
            // given, and an empty result still prints a "0 in total" header.
            Host[] topLevel = this.netManager.Table.Hosts;
            if (status.HasValue)
            {
                topLevel = topLevel.Where(MatchesStatus).ToArray();

                bool MatchesStatus(Host host)
                {
                    return host.NetStatus == status.Value;
                }
            }
            Console.WriteLine($"Top level domains ({topLevel.Length} in total):");
            this.domainsPrinter.Print(topLevel, verbose);
        }

        private void PrintDomain(Domain domain, UserArgumentValues args, bool showParameters, bool verbose, NetworkStatus? status)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(args != null);
            // The -r text is parsed with uint.Parse, so non-numeric text throws FormatException
            // and a negative number throws OverflowException, both reported by ShowDomain's catch.
            // Without -r only the domain itself is selected.
            Domain[] selectedDomains = this.SelectDomains(domain, args.GetValueForArgument(ResourceContext.uriCache, out string recString) ? (int?)uint.Parse(recString) : null, status);
            // Returns quietly here. SelectDomains has already printed a message when a recursive
            // search found nothing, but prints none when the starting domain itself failed the
            // status check.
            if (selectedDomains.Length == 0)
            {
                return;
            }
            if (showParameters)
            {
                this.PrintParameters(selectedDomains, verbose);
            }
            else
            {
                this.domainsPrinter.Print(selectedDomains, verbose);
            }
        }

        private void PrintParameters(Domain[] domains, bool verbose)
        {
            PriroraAssert.Assert(domains != null);
            // One ParametersPrinter serves every domain in the array and is disposed by the using
            // block when the loop ends.
            using (PRIRORA.SolraLor.Diagnostics.Parameters.ParametersPrinter printer = new(this.netManager))
            {
                foreach (Domain domain in domains)
                {
                    string domainStr = domain.ToDecoratedString(DecoratedStringFlags.SingleLine);
                    int paramCount = domain.ParameterCount;
                    // Domains with no parameters get a one-line note and are skipped, so the
                    // printer only receives domains with at least one parameter.
                    if (paramCount == 0)
                    {
                        Console.WriteLine("No parameters at " + domainStr + ".");
                        continue;
                    }
                    Console.WriteLine($"Parameters at {domainStr} ({paramCount} in total):");
                    printer.Print(domain.ShowDisk, verbose);
                }
            }
        }

        private Domain[] SelectDomains(Domain domain, int? recursion, NetworkStatus? status)
        {
            PriroraAssert.Assert(domain != null);
            // Status is checked on the starting domain first: if it fails, nothing is returned,
            // even when nested domains would match.
            if (status.HasValue && domain.NetStatus != status.Value)
            {
                return Array.Empty<Domain>();
            }
            if (!recursion.HasValue)
            {
                return new Domain[] { domain };
            }
            // Collects the domains nested within the start domain's address down to the given
            // depth, then applies the same optional status filter.
            Domain[] foundDomains = this.netManager.Table.AllDomains.NestedWithin(domain.Address, recursion.Value).Where(MatchesStatus).ToArray();
            if (foundDomains.Length == 0)
            {
                Console.WriteLine($"No domains within {domain.ToDecoratedString(DecoratedStringFlags.SingleLine)} (recursion depth {recursion}).");
            }
            else
            {
                Console.WriteLine($"Got {foundDomains.Length} domains.");
            }
            return foundDomains;

            bool MatchesStatus(Domain found)
            {
                return (!status.HasValue) || found.NetStatus == status.Value;
            }
        }

        /// <summary>
        /// Reads the name back after assigning it and compares the two, so a setter that keeps or
        /// changes the value is reported as a failure. Both messages show the name that was read
        /// back.
        /// </summary>
        private static void SetDomainName(Domain domain, string name)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(name != null);

            domain.Name = name;
            string newName = domain.Name;
            Console.WriteLine(newName == name ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}", domain, newName);
        }
    }
}
