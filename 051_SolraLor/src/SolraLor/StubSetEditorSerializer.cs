/*
 * Implements the Domain console command, which either lists domains or renames one, working
 * against the NetManager's domain table. With no domain argument, OnDomain lists either the
 * aliased domains or the top-level hosts. With a domain argument, it resolves the text through
 * TemplateLoaderEditorSerializer.ChangeProcess. It then prints that domain, optionally with nested
 * domains to a recursion depth, or sets its name when the name switch is given. The optional
 * network status filter, verbose switch and parameters switch apply across the listing paths, and
 * OnDomain catches and prints errors.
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
    sealed class StubSetEditorSerializer
    {
        const string domainArg = "domain";
        const string nameArg = "name";
        /// <summary>
        /// These public constants are the long switch names. Their short letters are assigned in
        /// CloseBookmark.
        /// </summary>
        public const string containerDisposed = "status";
        public const string sessionPosition = "recursion";
        public const string generatorInstance = "verbose";
        public const string valuesPosition = "aliases";
        public const string uriCache = "parameters";

        /// <summary>
        /// Both fields are fixed at construction, and the DomainsPrinter is built from the same
        /// manager.
        /// </summary>
        private readonly NetManager netManager;
        private readonly DomainsPrinter domainsPrinter;

        internal StubSetEditorSerializer(NetManager parentUri)
        {
            netManager = parentUri;
            domainsPrinter = new DomainsPrinter(netManager);
        }

        /// <summary>
        /// A new Cmd is built each time this property is read. The status switch's help text lists
        /// every NetworkStatus name joined by commas.
        /// </summary>
        public CmdBase CloseBookmark =>
            new Cmd(
                "Domain",
                "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                OnDomain,
                new OptionalArgument(domainArg, "Domain to show info about ('{0}' for local host) {1}.", Host.TestXmlFileAndReplaceBuilder,
                    "(dot-separated, numerical address OR domain name)"),
                new SwitchValueArgument('n', nameArg, "Name to set the domain to."),
                new SwitchValueArgument('s', containerDisposed, "Net status to filter by: {0}.", Enum.GetNames(typeof(NetworkStatus)).AsString(false, false, ",")),
                new SwitchValueArgument('r', sessionPosition, "Display sub-domains to a given number of recursions (positive number)."),
                new SwitchArgument('v', generatorInstance, "Display verbose information instead of a summary."),
                new SwitchArgument('a', valuesPosition, "Display only domains that have aliases."),
                new SwitchArgument('p', uriCache, "Display parameters of the domains rather than the domains themselves."));

        private void OnDomain(UserArgumentValues args)
        {
            try
            {
                bool isVerbose = args.ArgumentIsPresent(generatorInstance);
                bool showParameters = args.ArgumentIsPresent(uriCache);
                // An absent or unparseable status leaves the filter null, which means no status
                // filtering.
                var netStatusFilter = args.GetEnumValueForArgument<NetworkStatus>(containerDisposed, out var v) ? v : (NetworkStatus?)null;

                // With no domain given, the name and recursion switches are ignored. Only the
                // aliases, parameters, verbose and status switches matter on this path.
                if (!args.GetValueForArgument(domainArg, out var domainText))
                {
                    if (args.ArgumentIsPresent(valuesPosition))
                    {
                        ShowAliasedDomains(showParameters, isVerbose, netStatusFilter);
                    }
                    else
                    {
                        ShowTopLevelDomains(isVerbose, netStatusFilter);
                    }
                    return;
                }

                // ChangeProcess prints its own error and returns null when the text cannot be
                // resolved, so this method just stops.
                Domain domain = TemplateLoaderEditorSerializer.ChangeProcess(domainText, netManager);
                if (domain == null)
                {
                    return;
                }

                // Naming takes priority. When a name is given, nothing is displayed even if
                // display switches are also present.
                if (!args.GetValueForArgument(nameArg, out var name))
                {
                    ShowDomain(domain, args, showParameters, isVerbose, netStatusFilter);
                }
                else
                {
                    SetDomainName(domain, name);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }

        private void ShowAliasedDomains(bool showParameters, bool isVerbose, NetworkStatus? netStatusFilter)
        {
            // Keeps domains whose Aliasing differs from Domain.NoAlias and, when a filter is set,
            // whose NetStatus matches it.
            Domain[] domains = netManager.Table.AllDomains.Where(_ => _.Aliasing != Domain.NoAlias).Where(_ => !netStatusFilter.HasValue || _.NetStatus == netStatusFilter.Value).ToArray();

            int count = domains.Length;
            if (count == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            if (showParameters)
            {
                Console.WriteLine($"Querying parameters at {count} aliased domains...");
                PrintParameters(domains, isVerbose);
            }
            else
            {
                Console.WriteLine($"All aliased domains ({count} in total):");
                domainsPrinter.Print(domains, isVerbose);
            }
        }

        /// <summary>
        /// The top-level listing uses the table's Hosts. The parameters switch is not applied on
        /// this path.
        /// </summary>
        private void ShowTopLevelDomains(bool isVerbose, NetworkStatus? netStatusFilter)
        {
            Host[] hosts = netManager.Table.Hosts;
            if (netStatusFilter.HasValue)
            {
                hosts = hosts.Where(_ => _.NetStatus == netStatusFilter.Value).ToArray();
            }

            Console.WriteLine($"Top level domains ({hosts.Length} in total):");
            domainsPrinter.Print(hosts, isVerbose);
        }

        private void ShowDomain(Domain domain, UserArgumentValues args, bool showParameters, bool isVerbose, NetworkStatus? netStatusFilter)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(args != null);

            // The recursion text is parsed as a uint, so a negative value such as "-1" throws and
            // lands in OnDomain's catch. Without the switch the level stays null, and only the
            // domain itself is shown.
            int? level = args.GetValueForArgument(sessionPosition, out var recursionText) ? (int?)uint.Parse(recursionText) : null;
            var domains = GetDomains(domain, level, netStatusFilter);
            // GetDomains has already printed a message for an empty nested search. A domain
            // excluded by the status filter returns here silently.
            if (domains.Length == 0)
            {
                return;
            }

            if (showParameters)
            {
                PrintParameters(domains, isVerbose);
            }
            else
            {
                domainsPrinter.Print(domains, isVerbose);
            }
        }

        private void PrintParameters(Domain[] domains, bool isVerbose)
        {
            PriroraAssert.Assert(domains != null);

            // One ParametersPrinter serves all the listed domains and is disposed when the loop
            // ends.
            using (var printer = new ParametersPrinter(netManager))
            {
                foreach (Domain domain in domains)
                {
                    string prefix = domain.ToDecoratedString(DecoratedStringFlags.SingleLine);

                    // A domain without parameters gets a one-line notice, and the printer is not
                    // called for it.
                    int count = domain.ParameterCount;
                    if (count == 0)
                    {
                        Console.WriteLine("No parameters at " + prefix + ".");
                    }
                    else
                    {
                        Console.WriteLine($"Parameters at {prefix} ({count} in total):");
                        printer.Print(domain.ResolvePaneAndReplaceBuilder, isVerbose);
                    }
                }
            }
        }

        private Domain[] GetDomains(Domain domain, int? recursion, NetworkStatus? netStatusFilter)
        {
            PriroraAssert.Assert(domain != null);

            // The starting domain itself must pass the status filter. If it does not, nothing is
            // returned, even when nested domains would match.
            if (netStatusFilter.HasValue && (domain.NetStatus != netStatusFilter.Value))
            {
                return new Domain[0];
            }

            if (!recursion.HasValue)
            {
                return new Domain[] { domain };
            }

            // With a depth given, the result is the table's NestedWithin query around the domain's
            // Address to that depth, filtered again by status.
            Domain[] result = netManager.Table.AllDomains.NestedWithin(domain.Address, recursion.Value).Where(_ => !netStatusFilter.HasValue || _.NetStatus == netStatusFilter.Value).ToArray();
            if (result.Length == 0)
            {
                Console.WriteLine($"No domains within {domain.ToDecoratedString(DecoratedStringFlags.SingleLine)} (recursion depth {recursion}).");
            }
            else
            {
                Console.WriteLine($"Got {result.Length} domains.");
            }
            return result;
        }

        private static void SetDomainName(Domain domain, string name)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(name != null);

            // The name is read back after assignment and compared with the requested one, so a
            // setter that rejects or alters the value is reported as a failure. For example,
            // setting "x" and reading back "y" prints the failure text with "y".
            domain.Name = name;
            string newName = domain.Name;
            Console.WriteLine(
                (newName == name) ?
                    "Set domain '{0}' name to {1}" :
                    "Failed to set domain '{0}' name to {1}",
                domain, newName);
        }
    }
}
