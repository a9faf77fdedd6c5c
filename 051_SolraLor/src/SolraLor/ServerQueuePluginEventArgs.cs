/*
 * Builds and runs the Domain console command, which shows domains from the network table, their
 * parameters, or renames one domain. executeCommand reads the switches once and then picks one
 * path. With a domain argument, it either renames the domain or prints it and, optionally, the
 * domains nested within it. Without one, it prints all aliased domains or the top-level hosts.
 * Every path can be narrowed by a network status, and every exception is caught and reported as
 * one console line.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class ServerQueuePluginEventArgs
    {
        private const string domainArgument = "domain";
        private const string nameArgument = "name";
        public const string generatorID = "status";

        public const string rootManager = "recursion";

        public const string versionCache = "verbose";

        public const string previousLog = "aliases";

        public const string generatorCollection = "parameters";

        private readonly NetManager netManager;
        private readonly DomainsPrinter domainsPrinter;

        internal ServerQueuePluginEventArgs(NetManager networkManager)
        {
            netManager = networkManager;
            domainsPrinter = new DomainsPrinter(netManager);
        }

        public CmdBase ListDeployment
        {
            get
            {
                // The argument names given here are the keys that executeCommand later reads back,
                // so a renamed constant changes the command's switch names too.
                return new Cmd("Domain",
                        "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                        executeCommand,
                        new OptionalArgument(domainArgument, "Domain to show info about ('{0}' for local host) {1}.", Host.UpdateConnectionAndDeleteImage, "(dot-separated, numerical address OR domain name)"),
                        new SwitchValueArgument('n', nameArgument, "Name to set the domain to."),
                        new SwitchValueArgument('s', generatorID, "Net status to filter by: {0}.", Enum.GetNames(typeof(NetworkStatus)).AsString()),
                        new SwitchValueArgument('r', rootManager, "Display sub-domains to a given number of recursions (positive number)."),
                        new SwitchArgument('v', versionCache, "Display verbose information instead of a summary."),
                        new SwitchArgument('a', previousLog, "Display only domains that have aliases."),
                        new SwitchArgument('p', generatorCollection, "Display parameters of the domains rather than the domains themselves."));
            }
        }

        private void executeCommand(UserArgumentValues args)
        {
            try
            {
                bool isVerbose = args.ArgumentIsPresent(versionCache);
                bool displayParameters = args.ArgumentIsPresent(generatorCollection);

                // A status switch that yields no enum value leaves the filter null, and null means
                // no status filtering on every path below.
                NetworkStatus? filterByStatus = args.GetEnumValueForArgument<NetworkStatus>(generatorID, out var status) ? status : (NetworkStatus?)null;

                // The domain argument decides the branch: when it is present, the -a switch is not
                // read at all.
                if (args.GetValueForArgument(domainArgument, out string rootDomain))
                {
                    var domain = TextFileTokenPluginEventArgs.UncheckDockingPane(rootDomain, netManager);
                    // A null result ends the command without any further output from this method.
                    if (domain == null)
                    {
                        return;
                    }

                    // A name switch takes priority, so -r, -p and -v are not acted on when -n is
                    // given.
                    if (args.GetValueForArgument(nameArgument, out string newName))
                    {
                        setEntryComment(domain, newName);
                    }
                    else
                    {
                        printRecursive(domain, args, displayParameters, isVerbose, filterByStatus);
                    }
                }
                else
                {
                    // Without a domain, -p only has an effect together with -a; the top-level
                    // listing ignores it.
                    if (args.ArgumentIsPresent(previousLog))
                    {
                        printAllDomainsWithAliases(displayParameters, isVerbose, filterByStatus);
                    }
                    else
                    {
                        renderTopLevelDomains(isVerbose, filterByStatus);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"Encountered error: {e.Message}");
            }
        }

        private void printAllDomainsWithAliases(bool displayParameters, bool isVerbose,
            NetworkStatus? filterByStatus)
        {
            // The status test is a lifted nullable comparison, so when filterByStatus is null the
            // first condition lets every aliased domain through.
            Domain[] allAliasedDomains = netManager.Table.AllDomains.Where(d => d.Aliasing != Domain.NoAlias)
                .Where(d => filterByStatus == null || d.NetStatus == filterByStatus).ToArray();

            int numAliasedDomains = allAliasedDomains.Length;

            if (numAliasedDomains == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            // Parameters mode prints a count line and then hands the domains to
            // printDomainParameters instead of the domains printer.
            if (displayParameters)
            {
                Console.WriteLine($"Querying parameters at {numAliasedDomains} aliased domains...");
                printDomainParameters(allAliasedDomains, isVerbose);
                return;
            }

            Console.WriteLine($"All aliased domains ({numAliasedDomains} in total):");
            domainsPrinter.Print(allAliasedDomains, isVerbose);
        }
        
        private void renderTopLevelDomains(bool verbose, NetworkStatus? filterByStatus)
        {
            var topLevelDomains = netManager.Table.Hosts;

            // The top-level hosts are replaced by a filtered array only when a status is given;
            // otherwise the table's Hosts collection is printed as it is.
            if (filterByStatus != null)
            {
                topLevelDomains = topLevelDomains.Where(d => d.NetStatus == filterByStatus.Value).ToArray();
            }

            Console.WriteLine($"Top level domains ({topLevelDomains.Length} in total):");
            domainsPrinter.Print(topLevelDomains, verbose);
        }

        private void printRecursive(Domain domain, UserArgumentValues args, bool displayParameters, 
            bool verbose, NetworkStatus? filterByStatus)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(args != null);

            // uint.Parse throws on a negative or non-numeric -r value; executeCommand's catch
            // turns that into an error line. Without -r the depth stays null, and only the domain
            // itself is considered.
            var recursionStr = args.GetValueForArgument(rootManager, out var concreteRecursionStr)
                ? (int?)uint.Parse(concreteRecursionStr)
                : null;
            
            var allDomains = emitIfPassesFilter(domain, recursionStr, filterByStatus);

            // An empty result needs no further output here, because emitIfPassesFilter has already
            // printed a message when the -r search found nothing. When the root itself fails the
            // status filter, nothing is printed at all.
            if (allDomains.Length == 0)
            {
                return;
            }

            if (displayParameters)
            {
                printDomainParameters(allDomains, verbose);
            }
            else
            {
                domainsPrinter.Print(allDomains, verbose);
            }
        }
        
        private void printDomainParameters(Domain[] allDomains, bool isVerbose)
        {
            PriroraAssert.Assert(allDomains != null);

            // One ParametersPrinter is shared across all domains and disposed once the loop ends.
            using (var parametersPrinter = new ParametersPrinter(netManager))
            {
                foreach (var d in allDomains)
                {
                    string decoratedStr = d.ToDecoratedString(DecoratedStringFlags.SingleLine);
                    int parameterCount = d.ParameterCount;
                    // A domain with zero parameters still gets a line, so each domain in the list
                    // appears in the output once.
                    if (parameterCount == 0)
                    {
                        Console.WriteLine("No parameters at " + decoratedStr + ".");
                    }
                    else
                    {
                        Console.WriteLine($"Parameters at {decoratedStr} ({parameterCount} in total):");
                        parametersPrinter.Print(d.DisconnectViewAndDeleteImage, isVerbose);
                    }
                }
            }
        }

        private static void setEntryComment(Domain domain, string newName)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(newName != null);

            // The value is read back from the Name property, so a setter that adjusts or refuses the
            // name shows up as a mismatch in the message.
            domain.Name = newName;
            string effectiveName = domain.Name;

            // On failure, the message shows the name the domain actually kept, not the one
            // requested; {0} is the domain's own string form.
            Console.WriteLine(effectiveName == newName ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}", domain, effectiveName);
        }
        
        private Domain[] emitIfPassesFilter(Domain aDomain, int? nestedLevels, NetworkStatus? netStatus)
        {
            PriroraAssert.Assert(aDomain != null);

            // The root domain is checked against the status first; if it fails, the result is
            // empty even when nested domains would match.
            if (netStatus != null && aDomain.NetStatus != netStatus.Value)
            {
                return new Domain[0];
            }

            // With no depth given, the result is just the root domain, with no search and no count
            // message.
            if (nestedLevels == null)
            {
                return new[] { aDomain };
            }

            // With a depth, the set comes from NestedWithin on the root's address and that depth,
            // and each nested domain is filtered by status again.
            Domain[] allDomains = netManager.Table.AllDomains
                .NestedWithin(aDomain.Address, nestedLevels.Value)
                .Where(c => netStatus == null || c.NetStatus == netStatus.Value).ToArray();
            
            if (allDomains.Length == 0)
            {
                Console.WriteLine($"No domains within {aDomain.ToDecoratedString(DecoratedStringFlags.SingleLine)} (recursion depth {nestedLevels}).");
            }
            else
            {
                Console.WriteLine($"Got {allDomains.Length} domains.");
            }

            return allDomains;
        }
    }
}
