/*
 * Builds the Domain command and carries it out against the domain table of a NetManager. The
 * handler reads the verbose, parameters and status switches first and then branches. With no
 * domain argument, it lists either aliased domains or top-level hosts. Otherwise it resolves the
 * argument through IconInfoDirectoryManager.AttachComponent and either renames that domain or
 * shows it, optionally with nested domains to a recursion depth. Domain listings go through a
 * DomainsPrinter built once in the constructor, while parameter listings create a
 * ParametersPrinter per call, and errors during handling are caught and printed.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

using static PRIRORA.CmdInterp.UserArgumentValues;
using static PRIRORA.UtilsLib.PriroraAssert;

using Diagnostics = PRIRORA.SolraLor.Diagnostics;
using Domains = PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal sealed class ContextFactoryDirectoryManager
    {
        private const string domainArg = "domain";
        private const string nameArg = "name";
        /// <summary>
        /// Switch names, each holding the string shown: rootLog is the status switch, namesMap is
        /// recursion, lastTimer is verbose, timerLength is aliases and parentUri is parameters.
        /// DeployMenu declares them and the handlers read them back by the same strings.
        /// </summary>
        public const string rootLog = "status";
        public const string namesMap = "recursion";
        public const string lastTimer = "verbose";
        public const string timerLength = "aliases";
        public const string parentUri = "parameters";

        private readonly NetManager _netMgr;
        private readonly DomainsPrinter _domainsPrinter;

        internal ContextFactoryDirectoryManager(NetManager netMgr)
        {
            _netMgr = netMgr;
            _domainsPrinter = new DomainsPrinter(_netMgr);
        } // ContextFactoryDirectoryManager

        /// <summary>
        /// Builds a new Cmd on every read, so each caller gets its own instance wired to this
        /// object's HandleDomainCmd.
        /// </summary>
        public CmdBase DeployMenu
        {
            get
            {
                return new Cmd(
                    name: "Domain",
                    description: "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                    action: HandleDomainCmd,
                    args: new Argument[]
                    {
                    new OptionalArgument(
                        argName: domainArg,
                        description: $"Domain to show info about ('{Domains.Host.UpdateReferenceAndReplaceDomain}' for local host) (dot-separated, numerical address OR domain name)."),
                    new SwitchValueArgument(
                        switchLetter: 'n',
                        name: nameArg,
                        description: "Name to set the domain to."),
                    new SwitchValueArgument(
                        switchLetter: 's',
                        name: rootLog,
                        description: $"Net status to filter by: {Enum.GetNames(typeof(NetworkStatus)).AsString(false, false, ",")}."),
                    new SwitchValueArgument(
                        switchLetter: 'r',
                        name: namesMap,
                        description: "Display sub-domains to a given number of recursions (positive number)."),
                    new SwitchArgument(
                        switchLetter: 'v',
                        name: lastTimer,
                        description: "Display verbose information instead of a summary."),
                    new SwitchArgument(
                        switchLetter: 'a',
                        name: timerLength,
                        description: "Display only domains that have aliases."),
                    new SwitchArgument(
                        switchLetter: 'p',
                        name: parentUri,
                        description: "Display parameters of the domains rather than the domains themselves.")
                    });
            }
        } // DeployMenu


        private void HandleDomainCmd(UserArgumentValues args)
        {
            try
            {
                // Verbose?
                bool verbose = args.ArgumentIsPresent(lastTimer);

                // Parameters?
                bool parameters = args.ArgumentIsPresent(parentUri);

                // Status filter?
                NetworkStatus? statusFilter = null;
                // Only a value that GetEnumValueForArgument accepts sets the filter; otherwise it
                // stays null and domains of every status pass.
                if (args.GetEnumValueForArgument(rootLog, out NetworkStatus status))
                {
                    statusFilter = status;
                }

                // Which Domain(s)?
                if (!args.GetValueForArgument(domainArg, out string domainNameOrAddress))
                {
                    // Without a domain, the aliases switch picks between aliased domains and
                    // top-level hosts. The name and recursion switches are not read on this path,
                    // and the parameters switch affects only the aliased listing.
                    if (args.ArgumentIsPresent(timerLength))
                    {
                        ShowAliasedDomains(parameters, verbose, statusFilter);
                    }
                    else
                    {
                        ShowTopLevelDomains(verbose, statusFilter);
                    }
                    return;
                }

                // Resolve the Domain to edit.
                Domains.Domain domain = IconInfoDirectoryManager.AttachComponent(domainNameOrAddress, _netMgr);
                // AttachComponent has already printed why resolution failed on each of its null
                // paths, so a null result just ends the command.
                if (domain == null)
                { return; }

                // Name to set.
                if (args.GetValueForArgument(nameArg, out string name))
                {
                    // A name switch turns the command into a rename, and the display switches are
                    // then ignored.
                    NameDomain(domain, name);
                    return;
                }

                ShowDomain(domain, args, parameters, verbose, statusFilter);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered error: " + e.Message);
            }
        } // HandleDomainCmd

        /// <summary>
        /// Aliased means Aliasing differs from Domain.NoAlias. A set status filter narrows the list
        /// further, and an empty result prints a message instead of reaching either printer.
        /// </summary>
        private void ShowAliasedDomains(bool parameters, bool verbose, NetworkStatus? statusFilter)
        {
            // Get all aliases matching the optional Status filter.
            var allAliases = _netMgr.Table.AllDomains
                .Where(d => d.Aliasing != Domains.Domain.NoAlias)
                .Where(d => !statusFilter.HasValue || d.NetStatus == statusFilter.Value).ToArray();
            int numAliases = allAliases.Length;
            if (numAliases == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            // Print result with Parameter command?
            if (parameters)
            {
                Console.WriteLine($"Querying parameters at {numAliases} aliased domains...");
                ShowParameters(allAliases, verbose);
                return;
            }

            // Print result.
            Console.WriteLine($"All aliased domains ({numAliases} in total):");
            _domainsPrinter.Print(allAliases, verbose);
        } // ShowAliasedDomains

        // if we have a status filter, grab all matching domains and display those that match the status filter
        // otherwise grab all top level domains and display them.
        private void ShowTopLevelDomains(bool verbose, NetworkStatus? statusFilter)
        {
            
            // Get all top level domains.
            Domains.Host[] allDomains = _netMgr.Table.Hosts;
            // IsMatch reads statusFilter.Value, which would throw for a null filter, so it is used
            // only inside this branch.
            if (statusFilter.HasValue)
            {
                allDomains = allDomains.Where(IsMatch).ToArray();
            }
            // Unlike the aliased listing, an empty result here still prints the header with a
            // total of 0 and is passed to the printer.
            Console.WriteLine($"Top level domains ({allDomains.Length} in total):");
            _domainsPrinter.Print(allDomains, verbose);

            // Supportive method(s).
            bool IsMatch(Domains.Host h) { return h.NetStatus == statusFilter.Value; }
        } // ShowTopLevelDomains


        // Display the given domain, or the domains nested within it to the requested recursion depth,
        // or the parameters at those domains.
        private void ShowDomain(Domains.Domain domain, UserArgumentValues args, bool parameters, bool verbose, NetworkStatus? statusFilter)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert((object)args != null);
            // Recursion range?
            int? recursion = null;
            if (args.GetValueForArgument(namesMap, out string recursionArg))
            {
                // Parsing as UInt32 rejects negative or non-numeric text such as -1 with an
                // exception, which HandleDomainCmd's catch reports as an error.
                recursion = (int)(UInt32.Parse(recursionArg));
            }

            // Get all domains.
            var allDomains = FindDomainsWithRecursion(domain, recursion, statusFilter);

            // Nothing to print?
            if (allDomains.Length == 0)
            { return; }

            // Print result with Parameter command?
            if (parameters)
            {
                // Parameters are shown for the same domains that would otherwise be printed, after
                // the status and recursion filtering.
                ShowParameters(allDomains, verbose);
                return;
            }

            // Print result.
            _domainsPrinter.Print(allDomains, verbose);
        }

        // Display the parameters at each of the given domains.
        private void ShowParameters(Domains.Domain[] allDomains, bool verbose)
        {
            PriroraAssert.Assert(allDomains != null);

            // One ParametersPrinter serves every domain in the loop and is disposed when the using
            // block exits, including when Print throws.
            using (var printer = new Diagnostics.Parameters.ParametersPrinter(_netMgr))
            {
                foreach (var subject in allDomains)
                {
                    string subjectString = subject.ToDecoratedString(DecoratedStringFlags.SingleLine);
                    int numParams = subject.ParameterCount;
                    // Domains without parameters get a one-line note and are skipped, so the
                    // printer receives only domains with at least one parameter.
                    if (numParams == 0)
                    {
                        Console.WriteLine("No parameters at " + subjectString + ".");
                        continue;
                    }

                    Console.WriteLine($"Parameters at {subjectString} ({numParams} in total):");
                    printer.Print(subject.OrderResourceAndReplaceDomain, verbose);
                }
            }
        } // ShowParameters


        // Find the domain, or the domains nested within it to the given recursion depth, that match the status filter.
        private Domains.Domain[] FindDomainsWithRecursion(Domains.Domain domain, int? recursion, NetworkStatus? statusFilter)
        {
            PriroraAssert.Assert(domain != null);

            // Match.
            if (statusFilter.HasValue && domain.NetStatus != statusFilter)
            {
                // A domain that fails the status filter yields nothing, even if nested domains
                // would match, because the nested search is never reached.
                return new Domains.Domain[0];
            }

            // No recursion?
            if (!recursion.HasValue)
            {
                // With no recursion switch, the result is the single domain and no count message
                // is printed.
                return new[] { domain };
            }

            // Get top N recursion.
            var allSubDomains = _netMgr.Table.AllDomains
                .NestedWithin(domain.Address, recursion.Value)
                .Where(d => !statusFilter.HasValue || d.NetStatus == statusFilter.Value).ToArray();

            // Nothing?
            if (allSubDomains.Length == 0)
            {
                // The nested list is filtered by status a second time. An empty result prints this
                // note and returns an empty array, which makes ShowDomain print nothing further.
                Console.WriteLine($"No domains within {domain.ToDecoratedString(DecoratedStringFlags.SingleLine)} (recursion depth {recursion}).");
            }
            else
            {
                Console.WriteLine($"Got {allSubDomains.Length} domains.");
            }
            return allSubDomains;
        } // FindDomainsWithRecursion


        private static void NameDomain(Domains.Domain domain, string newName)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(newName != null);

            // The name is read back from the property, so a setter that refuses or alters it makes
            // the comparison below fail.
            domain.Name = newName;
            string curName = domain.Name;

            // For a newName of alpha, a successful set prints "Set domain '<domain>' name to
            // alpha", where the domain is formatted through its ToString.
            Console.WriteLine(curName == newName ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}",
                domain, newName);
        } // NameDomain
    } // ContextFactoryDirectoryManager
} // SolraLor
