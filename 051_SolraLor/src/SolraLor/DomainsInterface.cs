using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

namespace SolraLor
{
    /// <summary>
    /// Builds the Domain command, which dispatches to the alias, top-level, rename or sub-domain
    /// views depending on which arguments are present.
    /// </summary>
    internal sealed class DomainsInterface
    {
        // Command argument tags
        private const string domain = "domain";
        private const string name = "name";
        public const string status = "status";
        public const string recursion = "recursion";
        public const string verbose = "verbose";
        public const string aliases = "aliases";
        public const string parameters = "parameters";

        // Constructor
        internal DomainsInterface(NetManager netManager) {
            m_NetManager = netManager;
            m_DomainsPrinter = new DomainsPrinter(m_NetManager);
        }

        // Private fields
        private readonly NetManager m_NetManager;
        private readonly DomainsPrinter m_DomainsPrinter;
        
        /// <summary> Command to display status of top level domains, </summary>
        public CmdBase DomainCmd { get {
            return new Cmd("Domain", "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                _Execute,
                // Arguments
                new OptionalArgument(domain, "Domain to show info about ('{0}' for local host) {1}.",
                    Host.DisconnectPcitureAndReplacePage,
                    "(dot-separated, numerical address OR domain name)"),
                new SwitchValueArgument('n', name,
                    "Name to set the domain to."),
                new SwitchValueArgument('s', status,
                    "Net status to filter by: {0}.", typeof(NetworkStatus).GetEnumNames().AsString()),
                new SwitchValueArgument('r', recursion,
                    "Display sub-domains to a given number of recursions (positive number)."),
                new SwitchArgument('v', verbose,
                    "Display verbose information instead of a summary."),
                new SwitchArgument('a', aliases,
                    "Display only domains that have aliases."),
                new SwitchArgument('p', parameters, "Display parameters of the domains rather than the domains themselves."));
        } }
        
        // Implementation, at the end because it's long
        private void _Execute(UserArgumentValues arguments) {
            // Setup
            try {
                bool verbose = arguments.ArgumentIsPresent(DomainsInterface.verbose),
                     displayParameters = arguments.ArgumentIsPresent(DomainsInterface.parameters);
                // The filter is nullable so that "no status given" means no filtering, as distinct
                // from any particular NetworkStatus value.
                NetworkStatus? netstat = arguments.GetEnumValueForArgument(status, out NetworkStatus netstatValue)
                    ? netstatValue : (NetworkStatus?)null;

                // Check if a domain was provided and show its info if so
                if (!arguments.GetValueForArgument(DomainsInterface.domain, out string domainAddr))
                {
                    // Shortcut: Check if 'aliases' flag was specified, which overrides everything
                    if (arguments.ArgumentIsPresent(DomainsInterface.aliases)) {
                        _ShowDomainAliases(displayParameters, verbose, netstat);
                    } else {
                        _ShowRootDomains(verbose, netstat);
                    }
                }
                // Else show its info
                else {
                    // If the address does not resolve to a domain, the command prints nothing at
                    // all.
                    Domain domain = OptionsTypeOutlineAttribute.SearchActivity(domainAddr, m_NetManager);
                    if (domain != null) {
                        // Shortcut: Check if name was specified, when showing a specific domain's info
                        if (arguments.GetValueForArgument(DomainsInterface.name, out string newName)) {
                            _SetDomainName(domain, newName);
                        }
                        // Show parameters or info about domain (plus subdomains' info)
                        else {
                            _ShowDomainWithSubdomains(domain, arguments, displayParameters, verbose, netstat);
                        }
                    }
                }
            } catch (Exception e) {
                Console.WriteLine("Encountered error: " + e.Message);
            }
        }

        /// <summary> Display info about domain aliases registered in the system. </summary>
        private void _ShowDomainAliases(bool displayParameters, bool verbose, NetworkStatus? networkStatus)
        {
            // Domains equal to Domain.NoAlias are excluded, and the status filter is then applied
            // on top. ToArray fixes the set so the count and the printed list match.
            var aliasedDomains = (from d in m_NetManager.Table.AllDomains where d.Aliasing != Domain.NoAlias select d)
                .Where(a => networkStatus == null || a.NetStatus == networkStatus.Value).ToArray();
            switch (aliasedDomains.Length) {
                case 0: Console.WriteLine("No aliases to display."); break;
                default:
                    if (displayParameters) {
                        Console.WriteLine($"Querying parameters at {aliasedDomains.Length} aliased domains...");
                        _PrintDomainParameters(aliasedDomains, verbose);
                    } else {
                        Console.WriteLine($"All aliased domains ({aliasedDomains.Length} in total):");
                        m_DomainsPrinter.Print(aliasedDomains, verbose);
                    }
                    break;
            }
        }

        /// <summary> Display top-level domains and info about them. </summary>
        private void _ShowRootDomains(bool verbose, NetworkStatus? networkStatus) {
            // Top-level domains are taken from Table.Hosts, not from AllDomains, so aliases are
            // not consulted here.
            var rootDomains = (networkStatus == null ? m_NetManager.Table.Hosts : m_NetManager.Table.Hosts.Where(h => h.NetStatus == networkStatus.Value)).ToArray();
            Console.WriteLine($"Top level domains ({rootDomains.Length} in total):");
            m_DomainsPrinter.Print(rootDomains, verbose);
        }

        /// <summary> Set the name of a domain. </summary>
        private void _SetDomainName(Domain domain, string domainNewName) {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(domainNewName != null);
            // domainName is read back from the property, so it shows what the setter kept.
            domain.Name = domainNewName;
            string domainName = domain.Name;
            Console.WriteLine(domainName == domainNewName ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}", domain, domainName);
        }

        /// <summary> Display information about specified Domain and all subdomains of the specified Domain
        /// up to a given recursion depth (argument), which may, optionally, filter by NetworkStatus. </summary>
        private void _ShowDomainWithSubdomains(Domain domain, UserArgumentValues arguments, bool displayParameters, bool verbose,
            NetworkStatus? networkStatus) {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(arguments != null);

            // Setup
            Domain[] subDomains;
            if (arguments.GetValueForArgument(DomainsInterface.recursion, out string recursionDepth)) {
                // uint.Parse rejects negative or non-numeric text with an exception, which the
                // catch in _Execute reports. A depth that is present always takes the recursive
                // path, so "-r 0" still goes through NestedWithin rather than showing the domain
                // alone.
                int recDepth = (int)uint.Parse(recursionDepth);
                subDomains = _SelectDomainToDisplay(domain, recDepth, networkStatus);
            } else {
                subDomains = _SelectDomainToDisplay(domain, null, networkStatus);
            }

            // Don't do anything else, if no subdomains were selected
            if (subDomains.Length == 0) { return; }

            // Display domain parameters
            if (displayParameters) {
                _PrintDomainParameters(subDomains, verbose);
            }
            // Display the list of domains
            else {
                m_DomainsPrinter.Print(subDomains, verbose);
            }
        }

        /// <summary> Display information about parameters residing at given domains. </summary>
        private void _PrintDomainParameters(Domain[] domains,
            bool verbose) {
            PriroraAssert.Assert(domains != null);

            // One printer serves every domain and is disposed only after the loop ends. An empty
            // array prints nothing.
            using (var printer = new ParametersPrinter(m_NetManager))
                foreach (Domain domain in domains) {
                    string domainStr = domain.ToDecoratedString(DecoratedStringFlags.SingleLine);
                    int numParameters = domain.ParameterCount;
                    // Domains with no parameters get a one-line notice and are never passed to the
                    // printer.
                    if (numParameters == 0) {
                        Console.WriteLine("No parameters at " + domainStr + ".");
                        continue;
                    }
                    Console.WriteLine($"Parameters at {domainStr} ({numParameters} in total):");
                    printer.Print(domain.InsertTreeNodeAndReplacePage, verbose);
                }
        }

        private Domain[] _SelectDomainToDisplay(Domain domain, int? recursionDepth, NetworkStatus? netstat)
        {
            PriroraAssert.Assert(domain != null); // Expecting valid input

            // Make sure the domain meets the criteria
            if (netstat != null && domain.NetStatus != netstat.Value) {
                // An empty result makes _ShowDomainWithSubdomains return silently, so a status
                // mismatch prints nothing.
                return new Domain[] { };
            }

            // Return sub-domains of given domain (including each sub-domain's sub-domains, recursively up to a given depth)
            // that match network state criteria, if recursion depth is set.
            if (recursionDepth != null) {
                // Each sub-domain gets the status test independently, so a matching sub-domain
                // below a non-matching parent is still listed. ToArray runs the query once, so the
                // count printed below and the array returned agree.
                Domain[] subDomains = m_NetManager.Table.AllDomains.NestedWithin(domain.Address, recursionDepth.Value)
                    .Where(d => netstat == null || d.NetStatus == netstat.Value).ToArray();

                if (subDomains.Length == 0) {
                    Console.WriteLine($"No domains within {domain.ToDecoratedString(DecoratedStringFlags.SingleLine)} (recursion depth {recursionDepth}).");
                } else {
                    Console.WriteLine($"Got {subDomains.Length} domains.");
                }
                return subDomains;
            }

            // else return just the given domain
            return new Domain[] { domain };
        }
    }
}
