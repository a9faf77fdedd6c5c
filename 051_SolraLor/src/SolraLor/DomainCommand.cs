/*
 * Implements the Domain command, which lists top-level, aliased or nested domains or their
 * parameters, and renames a domain. Execute reads the switches and then picks one path. With no
 * domain argument it lists aliased domains (-a) or top-level hosts. With a domain argument it
 * resolves the text through DomainLookup and either renames the domain (-n) or shows it through
 * GetDomains, which applies the status filter and the optional recursion. Domains are printed by a
 * DomainsPrinter built once per command object; parameters are printed by a ParametersPrinter that
 * is created and disposed for each listing.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class DomainCommand
    {
        private const string DomainArgument = "domain";
        private const string NameArgument = "name";
        public const string StatusArgument = "status";
        public const string RecursionArgument = "recursion";
        public const string VerboseArgument = "verbose";
        public const string AliasesArgument = "aliases";
        public const string ParametersArgument = "parameters";

        private readonly NetManager netManager;
        private readonly DomainsPrinter domainsPrinter;

        internal DomainCommand(NetManager netManager)
        {
            this.netManager = netManager;
            domainsPrinter = new DomainsPrinter(this.netManager);
        }

        public CmdBase Cmd
        {
            // Each read of this property builds a new Cmd with the full argument set.
            get
            {
                return new Cmd(
                    "Domain",
                    "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                    Execute,
                    new OptionalArgument(
                        DomainArgument,
                        "Domain to show info about ('{0}' for local host) {1}.",
                        Host.JoinDeploymentAndFindStore, "(dot-separated, numerical address OR domain name)"),
                    new SwitchValueArgument('n', NameArgument, "Name to set the domain to."),
                    new SwitchValueArgument('s', StatusArgument, "Net status to filter by: {0}.", Enum.GetNames(typeof(NetworkStatus)).AsString()),
                    new SwitchValueArgument('r', RecursionArgument, "Display sub-domains to a given number of recursions (positive number)."),
                    new SwitchArgument('v', VerboseArgument, "Display verbose information instead of a summary."),
                    new SwitchArgument('a', AliasesArgument, "Display only domains that have aliases."),
                    new SwitchArgument('p', ParametersArgument, "Display parameters of the domains rather than the domains themselves."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                var verbose = args.ArgumentIsPresent(VerboseArgument);
                var parameters = args.ArgumentIsPresent(ParametersArgument);

                NetworkStatus? netStatus;
                NetworkStatus status;
                // When GetEnumValueForArgument returns false, netStatus stays null, and every
                // later filter treats null as matching all statuses.
                if (args.GetEnumValueForArgument(StatusArgument, out status))
                {
                    netStatus = status;
                }
                else
                {
                    netStatus = null;
                }

                string domainName;
                // Without a domain argument only -a, -p, -v and -s matter. The -n and -r switches
                // are ignored on this path, and -p only takes effect together with -a.
                if ( args.GetValueForArgument(DomainArgument, out domainName) == false)
                {
                    if (args.ArgumentIsPresent(AliasesArgument))
                    {
                        ShowAliasedDomains(parameters, verbose, netStatus);
                    }
                    else
                    {
                        ShowTopLevelDomains(verbose, netStatus);
                    }

                    return;
                }

                var domain = DomainLookup.FindDomain(domainName, netManager);
                // DomainLookup has already printed why the lookup failed, so this returns without
                // further output.
                if (domain == null)
                {
                    return;
                }

                string newName;
                // Renaming takes precedence: when -n is given, none of the display switches are
                // used.
                if (args.GetValueForArgument(NameArgument, out newName))
                {
                    SetDomainName(domain, newName);
                }
                else
                {
                    ShowDomain(domain, args, parameters, verbose, netStatus);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }

        private void ShowAliasedDomains(bool parameters, bool verbose, NetworkStatus? netStatus)
        {
            // The status filter mirrors GetDomains: a null netStatus lets every aliased domain
            // through.
            var domainsWithAliases = netManager.Table.AllDomains.Where(d => d.Aliasing != Domain.NoAlias).Where(d => netStatus == null || d.NetStatus == netStatus.Value).ToArray();
            var domainsWithAliasCount = domainsWithAliases.Length;
            if (domainsWithAliasCount == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            if (parameters)
            {
                Console.WriteLine(string.Format("Querying parameters at {0} aliased domains...", domainsWithAliasCount));
                PrintParameters(domainsWithAliases, verbose);
            }
            else
            {
                Console.WriteLine(string.Format("All aliased domains ({0} in total):", domainsWithAliasCount));
                domainsPrinter.Print(domainsWithAliases, verbose);
            }
        }

        private void ShowTopLevelDomains(bool verbose, NetworkStatus? netStatus)
        {
            var topLevelDomains = netManager.Table.Hosts;
            if (netStatus != null)
            {
                // Only hosts whose status equals the requested one remain, so the count printed
                // next is the count after filtering.
                topLevelDomains = topLevelDomains.Where(d => d.NetStatus == netStatus).ToArray();
            }

            Console.WriteLine(string.Format("Top level domains ({0} in total):", topLevelDomains.Length));
            domainsPrinter.Print(topLevelDomains, verbose);
        }

        private void ShowDomain(Domain domain, UserArgumentValues args, bool parameters, bool verbose, NetworkStatus? netStatus)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(args != null);

            string fromTimeString;
            int? fromTime;
            if (args.GetValueForArgument(RecursionArgument, out fromTimeString))
            {
                // The recursion text is parsed as unsigned, so '-1' or 'abc' throws and is
                // reported by Execute's catch, while '2' gives depth 2.
                fromTime = (int)uint.Parse(fromTimeString);
            }
            else
            {
                fromTime = null;
            }

            var domains = GetDomains(domain, fromTime, netStatus);
            // An empty result means the root failed the status filter or nothing was nested within
            // it. GetDomains prints a message only in the nested case.
            if (domains.Length == 0)
            {
                return;
            }

            if (parameters)
            {
                PrintParameters(domains, verbose);
            }
            else
            {
                domainsPrinter.Print(domains, verbose);
            }
        }

        private void PrintParameters(Domain[] domains, bool verbose)
        {
            PriroraAssert.Assert(domains != null);

            // One ParametersPrinter serves every listed domain and is disposed when the using
            // block ends, even if an exception is thrown.
            using (var parameterPrinter = new ParametersPrinter(netManager))
            {
                foreach (var domain in domains)
                {
                    var domainName = domain.ToDecoratedString(DecoratedStringFlags.SingleLine);
                    var parameterCount = domain.ParameterCount;
                    // A domain without parameters gets a one-line note and is skipped rather than
                    // printed as an empty list.
                    if (parameterCount == 0)
                    {
                        Console.WriteLine("No parameters at " + domainName + '.');
                        continue;
                    }

                    Console.WriteLine(string.Format("Parameters at {0} ({1} in total):", domainName, parameterCount));
                    parameterPrinter.Print(domain.OrderActivityAndFindStore, verbose);
                }
            }
        }

        private Domain[] GetDomains(Domain domain, int? recursionDepth, NetworkStatus? netStatus)
        {
            PriroraAssert.Assert(domain != null);

            // The status check runs on the requested domain before any recursion. A root that
            // doesn't match therefore yields no domains, even when nested domains would match.
            if (netStatus != null && domain.NetStatus != netStatus.Value)
            {
                return new Domain[0];
            }

            // Without -r, only the domain itself is returned.
            if (recursionDepth == null)
            {
                return new[] { domain };
            }

            // With -r, the result is the table's domains that are NestedWithin the root's address
            // up to the given depth, filtered by status.
            var nestedDomains = netManager.Table.AllDomains.NestedWithin(domain.Address, recursionDepth.Value).Where(d => netStatus == null || d.NetStatus == netStatus.Value).ToArray();
            if (nestedDomains.Length == 0)
            {
                Console.WriteLine(string.Format("No domains within {0} (recursion depth {1}).",
                    domain.ToDecoratedString(DecoratedStringFlags.SingleLine),
                    recursionDepth));
            }
            else
            {
                Console.WriteLine(string.Format("Got {0} domains.", nestedDomains.Length));
            }

            return nestedDomains;
        }

        private static void SetDomainName(Domain domain, string newName)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(newName != null);

            // The name is read back after the assignment. If it differs, the Domain did not keep
            // the new name, and the failure message shows the name it holds.
            domain.Name = newName;
            var setName = domain.Name;
            // This uses the composite-format overload of WriteLine, with the domain in {0} and the
            // name read back in {1}.
            Console.WriteLine(
                setName == newName ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}",
                domain, setName);
        }
    }
}
