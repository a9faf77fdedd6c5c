/*
 * Implements the "Domain" command. It can show top-level or aliased domains, show one domain with
 * its nested sub-domains, print domain parameters, or rename a domain. Execute reads the switches,
 * then branches on whether a domain argument was given. Without one, it lists aliased or top-level
 * domains. With one, it looks the domain up and either renames it or hands it to ShowDomain.
 * ShowDomain uses ResolveDomains to build the list, then prints it through domainsPrinter or
 * PrintParameters. Any exception along the way is caught in Execute and reported as a single
 * console line.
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
    /// <summary>
    /// Command to list or find domains that match certain criteria from within a domain
    /// </summary>
    sealed class DomainsCmd
    {
        /// <summary>
        /// constructor
        /// </summary>
        internal DomainsCmd(NetManager netManager)
        {
            this.netManager = netManager;
            domainsPrinter = new DomainsPrinter(this.netManager);
        }

        /// <summary>
        /// Expression-bodied, so every read builds a fresh Cmd wired to this instance's Execute.
        /// </summary>
        public CmdBase Command =>
            new Cmd(
                "Domain",
                "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                Execute, new Argument[]
                {
                    new OptionalArgument(DomainArg,
                        "Domain to show info about ('{0}' for local host) {1}.", Host.SplitComponent,
                        "(dot-separated, numerical address OR domain name)"),

                    // switches:
                    new SwitchValueArgument('n', NameSwitch,
                        "Name to set the domain to."),
                    new SwitchValueArgument('s', StatusSwitch, "Net status to filter by: {0}.",
                        ((System.Enum.GetNames(typeof(NetworkStatus))).AsString())),
                    new SwitchValueArgument('r', RecursionSwitch,
                        "Display sub-domains to a given number of recursions (positive number)."),
                    new SwitchArgument('v', VerboseSwitch, "Display verbose information instead of a summary."),
                    new SwitchArgument('a', AliasesSwitch, "Display only domains that have aliases."),
                    new SwitchArgument('p', ParametersSwitch,
                        "Display parameters of the domains rather than the domains themselves.")
                });

        /// <summary>
        /// Catches every exception from the branches below, including parse failures of the
        /// recursion value, and prints only its message.
        /// </summary>
        private void Execute(UserArgumentValues args)
        {
            try
            {
                bool verbose = args.ArgumentIsPresent(VerboseSwitch);
                bool showParameters = args.ArgumentIsPresent(ParametersSwitch);

                // A null status means no status filter; every later filter checks for null before
                // comparing.
                NetworkStatus? status;
                if (
                    args.GetEnumValueForArgument<NetworkStatus>(StatusSwitch,
                        out var parsedStatus))
                    status = parsedStatus;
                else
                    status = new NetworkStatus?();
                
                // Without a domain argument, the name and recursion switches are ignored. The
                // parameters switch is honoured only together with the aliases switch.
                if (!args.GetValueForArgument(DomainArg, out string s))
                {
                    if (args.ArgumentIsPresent(AliasesSwitch))
                        ShowAliasedDomains(showParameters, verbose, status);
                    else
                        ShowTopLevelDomains(verbose, status);
                    return;
                }

                // A null result ends the command with no further output from this method.
                Domain domain = BitmapAttribute.ConnectConfig(s, netManager);
                if (domain == null) return;
                // Renaming takes precedence: once a name is given, the display switches have no
                // effect.
                if (args.GetValueForArgument(NameSwitch, out string name))
                {
                    SetDomainName(domain, name);
                    return;
                }

                ShowDomain(domain, args, showParameters, verbose, status);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Encountered error: {0}", (object) ex.Message));
            }
        }

        /// <summary>
        /// Scans every domain in the table and keeps those whose Aliasing differs from
        /// Domain.NoAlias and, when a status is given, whose NetStatus matches.
        /// </summary>
        private void ShowAliasedDomains(bool showParameters, bool verbose, NetworkStatus? status)
        {
            var domains =
                (
                    from domain in netManager.Table.AllDomains
                    where domain.Aliasing != Domain.NoAlias
                    where status == null || domain.NetStatus == status.Value
                    select domain
                ).ToArray();
            int num = domains.Length;

            // The empty case prints one message in both display modes, so the printers never
            // receive an empty array here.
            if (num == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            if (showParameters)
            {
                Console.WriteLine(string.Format("Querying parameters at {0} aliased domains...", num));
                PrintParameters(domains, verbose);
            }
            else
            {
                Console.WriteLine(string.Format("All aliased domains ({0} in total):", num));
                domainsPrinter.Print(domains, verbose);
            }
        }

        /// <summary>
        /// The top-level domains are the table's Hosts. Unlike the aliased listing, an empty result
        /// still prints a header with a count of 0.
        /// </summary>
        private void ShowTopLevelDomains(bool verbose, NetworkStatus? status)
        {
            var hosts = netManager.Table.Hosts;
            if (status != null)
                hosts =
                (
                    from host in hosts
                    where host.NetStatus == status.Value
                    select host
                ).ToArray();

            Console.WriteLine(string.Format("Top level domains ({0} in total):", hosts.Length));
            domainsPrinter.Print(hosts, verbose);
        }

        /// <summary>
        /// Called only after the domain argument resolved to a non-null domain.
        /// </summary>
        private void ShowDomain(Domain domain, UserArgumentValues args,
            bool showParameters, bool verbose, NetworkStatus? status)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(!ReferenceEquals(args, null));

            int? recursions;
            // uint.Parse turns "-r 2" into recursions = 2. "-r -1" or "-r abc" throws instead, and
            // Execute reports the error.
            if (args.GetValueForArgument(RecursionSwitch, out string recursionsString))
                recursions = (int) uint.Parse(recursionsString);
            else
                recursions = new int?();

            // An empty result ends the command. When recursion was requested, ResolveDomains has
            // already printed a message. A plain status mismatch prints nothing.
            var domains = ResolveDomains(domain, recursions, status);
            if (domains.Length == 0)
                return;

            if (showParameters)
                PrintParameters(domains, verbose);
            else
                domainsPrinter.Print(domains, verbose);
        }

        /// <summary>
        /// One ParametersPrinter serves every domain in the loop and is disposed when the loop
        /// ends.
        /// </summary>
        private void PrintParameters(Domain[] domains, bool verbose)
        {
            PriroraAssert.Assert(domains != null);

            using (var parametersPrinter = new ParametersPrinter(netManager))
            {
                foreach (var domain in domains)
                {
                    string decoratedString = domain.ToDecoratedString(netManager, DecoratedStringFlags.SingleLine);
                    int parameterCount = domain.ParameterCount;

                    // Domains without parameters get a one-line notice and skip the printer.
                    if (parameterCount == 0)
                    {
                        Console.WriteLine(string.Format("No parameters at {0}.", decoratedString));
                        continue;
                    }

                    Console.WriteLine(string.Format("Parameters at {0} ({1} in total):", decoratedString,
                        parameterCount));
                    parametersPrinter.Print(domain.FormatGroup, verbose);
                }
            }
        }

        /// <summary>
        /// Returns either the domain itself or the domains nested within it up to the given depth.
        /// In both cases only domains matching the optional status are kept.
        /// </summary>
        private Domain[] ResolveDomains(Domain domain, int? recursions, NetworkStatus? status)
        {
            PriroraAssert.Assert(domain != null);

            // The status test on the starting domain comes first. If it fails, the result is
            // empty, even when nested domains would have matched.
            if (status != null && domain.NetStatus != status.Value)
                return new Domain[0];

            // No recursion switch means a one-element array containing just the starting domain.
            if (recursions == null)
                return new[] {domain};

            // Nesting is looked up by the domain's Address to depth recursions.Value, then
            // filtered by status. With -r 1 and -s given, only nested domains one level down that
            // match that status remain.
            var domains =
                (
                    from nested in netManager.Table.AllDomains.NestedWithin(domain.Address, recursions.Value)
                    where status == null || nested.NetStatus == status.Value
                    select nested
                ).ToArray();

            if (domains.Length == 0)
                Console.WriteLine(string.Format("No domains within {0} (recursion depth {1}).",
                    domain.ToDecoratedString(netManager, DecoratedStringFlags.SingleLine), recursions));
            else
                Console.WriteLine(string.Format("Got {0} domains.", domains.Length));

            return domains;
        }


        /// <summary>
        /// Sets the name and reads it back, so a setter that rejects or changes the value is
        /// detected.
        /// </summary>
        private static void SetDomainName(Domain domain, string name)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(name != null);

            domain.Name = name;
            string name2 = domain.Name;

            // The message shows the name read back, so a failure reports the name the domain
            // actually kept.
            Console.WriteLine(
                (name2 == name) ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}",
                domain, name2);
        }


        /// <summary>
        /// Argument keys used to look up parsed values; the two private ones are used only inside
        /// this class.
        /// </summary>
        private const string DomainArg = "domain";
        private const string NameSwitch = "name";

        public const string StatusSwitch = "status";
        public const string RecursionSwitch = "recursion";
        public const string VerboseSwitch = "verbose";
        public const string AliasesSwitch = "aliases";
        public const string ParametersSwitch = "parameters";
        private readonly NetManager netManager;
        private readonly DomainsPrinter domainsPrinter;
    }
}
