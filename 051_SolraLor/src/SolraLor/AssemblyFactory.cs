/*
 * Defines the "Domain" command, which shows domains or their parameters, or renames one domain.
 * ProcessToken reads the switches first and then branches. With a domain argument it resolves it
 * and either renames it, skipping all printing, or prints it, optionally expanded to nested
 * domains. Without one it prints the aliased domains when -a is given, or else the top-level
 * hosts. An optional status filter applies to every listing path, and any exception is caught and
 * its message printed.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Diagnostics.Domains;
    using PRIRORA.SolraLor.Diagnostics.Parameters;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.UtilsLib;

    // ReSharper disable once RedundantNameQualifier -- Avoid issues due to C#'s "using" gone wild...
    using NetworkStatus = PRIRORA.SolraLor.NetworkStatus;

    internal sealed class AssemblyFactory
    {
        private const string domainId = "domain";
        private const string name = "name";
        public const string status = "status";
        public const string recursions = "recursion";
        public const string verbose = "verbose";
        public const string hasAlias = "aliases";
        public const string parameters = "parameters";

        private readonly NetManager netManager;

        /// <summary>
        /// Created once in the constructor and reused for every domain listing; parameter listings
        /// use a separate printer.
        /// </summary>
        private readonly DomainsPrinter printer;

        internal AssemblyFactory(NetManager netMgr)
        {
            this.netManager = netMgr;
            this.printer = new DomainsPrinter(this.netManager);
        }

        public CmdBase DefModel
        {
            get
            {
                // Host.ClearMenu fills {0} as the token that stands for the local host, and the
                // address format fills {1}.
                return new Cmd(
                    "Domain",
                    "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                    this.ProcessToken,
                    new OptionalArgument(
                        domainId,
                        "Domain to show info about ('{0}' for local host) {1}.",
                        Host.ClearMenu,
                        "(dot-separated, numerical address OR domain name)"),
                    new SwitchValueArgument(
                        'n',
                        name,
                        "Name to set the domain to."),
                    new SwitchValueArgument(
                        's',
                        status,
                        "Net status to filter by: {0}.",
                        ((IEnumerable<string>)Enum.GetNames(typeof(NetworkStatus))).AsString()),
                    new SwitchValueArgument(
                        'r',
                        recursions,
                        "Display sub-domains to a given number of recursions (positive number)."),
                    new SwitchArgument(
                        'v',
                        verbose,
                        "Display verbose information instead of a summary."),
                    new SwitchArgument(
                        'a',
                        hasAlias,
                        "Display only domains that have aliases."),
                    new SwitchArgument(
                        'p',
                        parameters,
                        "Display parameters of the domains rather than the domains themselves."));
            }
        }

        private void ProcessToken(UserArgumentValues argValues)
        {
            try
            {
                // Arguments
                bool verbosePrints = argValues.ArgumentIsPresent(verbose);
                bool printParams = argValues.ArgumentIsPresent(parameters);
                NetworkStatus? statusFilter;
                // When GetEnumValueForArgument returns false, statusFilter stays null, which every
                // listing path treats as "no status filter".
                if (argValues.GetEnumValueForArgument<NetworkStatus>(status, out var status2))
                {
                    statusFilter = status2;
                }
                else
                {
                    statusFilter = null;
                }

                if (argValues.GetValueForArgument(domainId, out string? domainText))
                {
                    // Element provided, print it
                    // Try to resolve the reference
                    Domain? domain = ContextContext.CloseToolbar(
                        domainText!,
                        this.netManager);
                    // An unresolved domain ends the command here without printing.
                    if (domain is null)
                    {
                        return;
                    }

                    // Renaming takes precedence: -r, -p, -v and -s are all ignored once a name is
                    // supplied.
                    if (argValues.GetValueForArgument(name, out string? domainName))
                    {
                        TrySetName(domain, domainName!);
                        return; // Name is set at this point
                    }

                    this.PrintDomain(domain, argValues, printParams, verbosePrints, statusFilter);
                }
                else
                {
                    // Element not provided, print all of the domains
                    if (argValues.ArgumentIsPresent(hasAlias))
                    {
                        this.PrintAliasedDomains(printParams, verbosePrints, statusFilter);
                        return;
                    }

                    // -p is not honoured on this path; only the verbose flag and the status filter
                    // apply to the top-level hosts.
                    this.PrintTopLevelDomains(verbosePrints, statusFilter);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered error: " + e.Message);
            }
        }

        private void PrintAliasedDomains(bool printParams, bool verbosePrints, NetworkStatus? statusFilter)
        {
            // Keeps domains whose Aliasing differs from Domain.NoAlias, then applies the optional
            // status filter before counting.
            Domain[] aliased = this.netManager.Table.AllDomains.Where(domain => domain.Aliasing != Domain.NoAlias).
                Where(
                    domain => statusFilter is null || domain.NetStatus == statusFilter.Value)
                .ToArray();
            int count = aliased.Length;
            if (count == 0)
            {
                Console.WriteLine(@"No aliases to display.");
                return;
            }

            if (printParams)
            {
                Console.WriteLine($"Querying parameters at {count} aliased domains...");
                this.PrintParams(aliased, verbosePrints);
            }
            else
            {
                Console.WriteLine($@"All aliased domains ({count} in total):");
                this.printer.Print(aliased, verbosePrints);
            }
        }

        private void PrintTopLevelDomains(bool verbosePrints, NetworkStatus? statusFilter)
        {
            Host[] hosts = this.netManager.Table.Hosts;
            if (statusFilter is not null)
            {
                // Filtering happens before the header, so the printed total is the count after
                // filtering.
                hosts = hosts.Where(h => h.NetStatus == statusFilter.Value).ToArray();
            }

            Console.WriteLine($@"Top level domains ({hosts.Length} in total):");
            this.printer.Print(
                hosts,
                verbosePrints);
        }

        private void PrintDomain(Domain domain, UserArgumentValues argValues, bool printParams, bool verbosePrints, NetworkStatus? statusFilter)
        {
            PriroraAssert.Assert(domain is not null);
            PriroraAssert.Assert(argValues is not null);

            int? recursionDepth;
            if (argValues.GetValueForArgument(recursions, out string? recursionLevel))
            {
                // uint.Parse throws on text such as "-1" or "abc", and ProcessToken catches the
                // exception and prints its message.
                recursionDepth = (int)uint.Parse(recursionLevel!);
            }
            else
            {
                recursionDepth = null;
            }

            // An empty result returns quietly. FilterDomains has already printed a message if a
            // recursion depth was given, but not when the root fails the status filter.
            Domain[] specifiedDomains = this.FilterDomains(domain, recursionDepth, statusFilter);
            if (specifiedDomains.Length == 0)
            {
                return;
            }

            if (printParams)
            {
                this.PrintParams(specifiedDomains, verbosePrints);
                return;
            }

            this.printer.Print(
                specifiedDomains,
                verbosePrints);
        }

        private void PrintParams(Domain[] domains, bool verbosePrints)
        {
            PriroraAssert.Assert(domains is not null);

            using ParametersPrinter printer = new ParametersPrinter(this.netManager);
            // A single ParametersPrinter, disposed when the method returns, serves every domain in
            // the loop.
            foreach (Domain currentDomain in domains)
            {
                string address = currentDomain.ToDecoratedString(this.netManager, DecoratedStringFlags.SingleLine);
                int parameterCount = currentDomain.ParameterCount;
                // Domains without parameters get a one-line notice and are skipped rather than
                // printed as an empty table.
                if (parameterCount == 0)
                {
                    Console.WriteLine("No parameters at " + address + ".");
                    continue;
                }

                Console.WriteLine($"Parameters at {address} ({parameterCount} in total):");
                printer.Print(
                    currentDomain.ViewWindow,
                    verbosePrints);
            }
        }

        /// <summary>
        /// Returns the root domain alone, or the domains nested within its address up to the given
        /// depth, with all results limited by the status filter.
        /// </summary>
        private Domain[] FilterDomains(
            Domain domain,
            int? recursions,
            // ReSharper disable once ParameterTypeCanBeEnumerable.Local -- Nullable enums...
            NetworkStatus? statusFilter)
        {
            PriroraAssert.Assert(domain is not null);
            // The root is checked first. If it fails the status filter, the result is empty even
            // when nested domains would match.
            if (statusFilter is not null && domain.NetStatus != statusFilter)
            {
                return Array.Empty<Domain>();
            }

            if (recursions is null)
            {
                return new[]
                       {
                           domain!
                       };
            }

            // For example, -r 2 asks NestedWithin for domains up to two levels below the root's
            // address, and the status filter then applies to each of them.
            Domain[] specifiedDomains = this.netManager.Table.AllDomains.NestedWithin(
                domain.Address,
                recursions.Value).Where(
                currentDomain => statusFilter is null || currentDomain.NetStatus == statusFilter.Value).ToArray();
            if (specifiedDomains.Length == 0)
            {
                Console.WriteLine(
                    $"No domains within {domain.ToDecoratedString(this.netManager, DecoratedStringFlags.SingleLine)} (recursion depth {recursions}).");
            }
            else
            {
                Console.WriteLine($"Got {specifiedDomains.Length} domains.");
            }

            return specifiedDomains;
        }

        private static void TrySetName(Domain domain, string name)
        {
            PriroraAssert.Assert(domain is not null);
            PriroraAssert.Assert(name is not null);

            // The name is read back after assignment, so a setter that rejects or alters the value
            // is reported as a failure. {0} is the domain's ToString and {1} is the name as read
            // back.
            domain.Name = name;
            string newName = domain.Name;
            Console.WriteLine(
                newName != name
                    ? "Failed to set domain '{0}' name to {1}"
                    : "Set domain '{0}' name to {1}",
                domain,
                newName);
        }
    }
}
