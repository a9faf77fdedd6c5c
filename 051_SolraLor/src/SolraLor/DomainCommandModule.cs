using System;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.CmdInterp;

namespace SolraLor
{
    /// <summary>
    /// Commands to view and set domain details.
    /// </summary>
    internal sealed class DomainCommandModule
    {
        /// <summary>
        /// Arg names are the keys that both the Cmd argument list and the delegate's lookups use,
        /// so renaming one without the other silently drops that option.
        /// </summary>
        const String argNameDomain = "domain";

        private const String argNameName = "name";
        public const String argNameStatus = "status";
        public const String argNameDepth = "recursion";
        public const String argNameVerbose = "verbose";
        public const String argNameAlias = "aliases";
        public const String argNameParams = "parameters";

        private readonly NetManager netManager;
        private readonly DomainsPrinter printer;

        /// <summary>
        /// Printer is built once per module and shared by every invocation of the command.
        /// </summary>
        internal DomainCommandModule(NetManager netManager)
        {
            this.netManager = netManager;
            printer = new DomainsPrinter(this.netManager);
        }

        /// <summary>
        /// A command to view and set domain info, or show all domains.
        /// </summary>
        public CmdBase DomainCmd
        {
            get
            {
                // The property builds a fresh Cmd on every get, so callers should read it once
                // when registering.
                return new Cmd("Domain", "Get domain info and set parameters. Provide no arguments to see all top level domains.", DomainCmdDelegate,
                new Argument[] {
                    new OptionalArgument(argNameDomain, "Domain to show info about ('{0}' for local host) {1}.", Host.ListSymbolAndSaveStream, IoCommandModule.drcArgNameAddressStringRomain),
                    new SwitchValueArgument('n', argNameName, "Name to set the domain to."),
                    new SwitchValueArgument('s', argNameStatus, "Net status to filter by: {0}.", Enum.GetNames(typeof(NetworkStatus)).AsString(false, false, ",", null, null)),
                    new SwitchValueArgument('r', argNameDepth, "Display sub-domains to a given number of recursions (positive number)."),
                    new SwitchArgument('v', argNameVerbose, "Display verbose information instead of a summary."),
                    new SwitchArgument('a', argNameAlias, "Display only domains that have aliases."),
                    new SwitchArgument('p', argNameParams, "Display parameters of the domains rather than the domains themselves.")
                });
            }
        }

        /// <summary>
        /// Parses the command line and executes the command to view or set domain info.
        /// </summary>
        /// <param name="argumentValues">The user provided argument values.</param>
        private void DomainCmdDelegate(UserArgumentValues argumentValues)
        {
            // Any exception from parsing or printing is reported on the console rather than
            // propagated, so one bad argument never ends the session.
            try
            {               
                bool switchVerbose = argumentValues.ArgumentIsPresent(argNameVerbose);
                bool switchParams = argumentValues.ArgumentIsPresent(argNameParams);

                NetworkStatus? statusFilter = null;
                NetworkStatus status;
                // Status is only applied as a filter when the value parses as a NetworkStatus;
                // otherwise statusFilter stays null and nothing is filtered.
                if (argumentValues.GetEnumValueForArgument(argNameStatus ,out status))
                    statusFilter = status;                

                String domainName;
                // Without a domain argument the name switch and recursion switch are ignored; only
                // the alias, params, verbose and status switches affect the listing.
                if (!argumentValues.GetValueForArgument(argNameDomain, out domainName))
                {
                    if (argumentValues.ArgumentIsPresent(argNameAlias))
                        ListAliases(switchParams, switchVerbose, statusFilter);
                    else
                        ListTopLevelDomains(switchVerbose, statusFilter);

                    return;
                }

                // A null result means the domain could not be resolved; the command then ends
                // without further output here.
                Domain domain = SolutionTreeSymbolSite.TogglePlugin(domainName, netManager);
                if (domain == null)
                    return;

                String name;
                // Setting a name takes priority, so the display switches have no effect when a
                // name is given.
                if (argumentValues.GetValueForArgument(argNameName, out name))
                    SetDomainName(domain, name);
                else
                    ShowDomainInfo(domain, argumentValues, switchParams, switchVerbose, statusFilter);
            }
            catch (Exception e) { Console.WriteLine("Encountered error: " + e.Message); }
        }

        /// <summary>
        /// Lists all domains that have aliases. Uses specified flags.
        /// </summary>
        private void ListAliases(bool switchParams, bool switchVerbose, NetworkStatus? statusFilter)
        {
            // Both filters are applied before the empty check, so a status filter that matches no
            // aliased domain also prints "No aliases to display."
            Domain[] domains = netManager.Table.AllDomains.Where(d => d.Aliasing != Domain.NoAlias).Where(d => (statusFilter.HasValue) ? d.NetStatus == statusFilter.Value : true).ToArray();
            if (domains.Length == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            if (switchParams)
            {
                Console.WriteLine(String.Format("Querying parameters at {0} aliased domains...", domains.Length));
                PrintDomainParameters(domains, switchVerbose);
            }
            else
            {
                Console.WriteLine(String.Format("All aliased domains ({0} in total):", domains.Length));
                printer.Print(domains, switchVerbose);
            }
        }

        /// <summary>
        /// Lists top-level domains. Use specific flags to refine the output.
        /// </summary>
        private void ListTopLevelDomains(bool switchVerbose, NetworkStatus? statusFilter)
        {
            // Hosts are printed as top level domains; the alias switch is not consulted on this
            // path.
            Host[] topLevelDomains = netManager.Table.Hosts;
            if(statusFilter.HasValue)
                topLevelDomains = topLevelDomains.Where(d => d.NetStatus == statusFilter.Value).ToArray();
            Console.WriteLine(String.Format("Top level domains ({0} in total):", topLevelDomains.Length));
            printer.Print(topLevelDomains, switchVerbose);
        }

        /// <summary>
        /// Shows domain details specific to the supplied domain and flags.
        /// </summary>
        /// <param name="domain">A specific domain to display details for.</param>
        /// <param name="argumentValues">User provided argument values.</param>
        /// <param name="switchParams">Flag</param>
        /// <param name="switchVerbose">Flag</param>
        /// <param name="statusFilter">Net status filter value (e.g. online).</param>
        private void ShowDomainInfo(Domain domain, UserArgumentValues argumentValues, bool switchParams, bool switchVerbose, NetworkStatus? statusFilter)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(argumentValues != null);
            
            String recursionRaw;
            // UInt32.Parse rejects negative or non-numeric input by throwing, which the outer
            // catch reports; a value above Int32.MaxValue wraps negative on the cast to int?, for
            // example 4294967295 becomes -1.
            int? recursions = (argumentValues.GetValueForArgument(argNameDepth, out recursionRaw)) ? (int?)UInt32.Parse(recursionRaw) : null;
            
            Domain[] domains = FindDomainsToQuery(domain, recursions, statusFilter);
            // An empty result means either the status filter rejected the domain or nothing was
            // nested; the latter already printed a message.
            if (domains.Length == 0)
                return;

            if (switchParams == true)
            {
                PrintDomainParameters(domains, switchVerbose);
            }
            else
            {
                printer.Print(domains, switchVerbose);
            }
        }

        /// <summary>
        /// Prints parameters of specific domains.
        /// </summary>
        /// <param name="domains">The domains whose parameters to print.</param>
        /// <param name="verbose">Verbose flag to increase detail.</param>
        private void PrintDomainParameters(Domain[] domains, bool verbose)
        {
            PriroraAssert.Assert(domains != null);

            // The parameters printer is disposed after the loop, so one instance serves every
            // domain in the batch.
            using (ParametersPrinter pPrinter = new ParametersPrinter(netManager))
            {
                foreach (Domain domain in domains)
                {
                    String domainDecoratedString = domain.ToDecoratedString(DecoratedStringFlags.SingleLine);
                    int paramCount = domain.ParameterCount;
                    // Domains with no parameters get a one-line notice and are skipped rather than
                    // handed to the printer.
                    if (paramCount == 0)
                    {
                        Console.WriteLine("No parameters at " + domainDecoratedString + ".");
                        continue;
                    }
                    Console.WriteLine(String.Format("Parameters at {0} ({1} in total):", domainDecoratedString, paramCount));
                    pPrinter.Print(domain.NavigateDirectoryAndSaveStream, verbose);
                }
            }
        }

        /// <summary>
        /// Find the domains that need to be queried for navigational subdomains based on the specified recursion depth.
        /// </summary>
        /// <param name="domain">Master domain to derive depth from.</param>
        /// <param name="recursionDepth">The depth of recursion to query for (if null then master domain is returned).</param>
        /// <param name="statusFilter">The net status filter to apply.</param>
        private Domain[] FindDomainsToQuery(Domain domain, int? recursionDepth, NetworkStatus? statusFilter)
        {
            PriroraAssert.Assert(domain != null);
            // The master domain must itself match the status filter, even when recursion is
            // requested; otherwise nothing is queried.
            if (statusFilter.HasValue == true && domain.NetStatus != statusFilter.Value)
                return new Domain[] { };
            // Without a recursion depth only the master domain is queried, with no count message
            // printed.
            if (!recursionDepth.HasValue)
                return new Domain[] { domain };

            // Nested domains are filtered by status independently, so a depth query can return
            // sub-domains without the master.
            Domain[] domains = netManager.Table.AllDomains.NestedWithin(domain.Address, recursionDepth.Value).Where(d => (statusFilter.HasValue) ? d.NetStatus == statusFilter.Value : true).ToArray();
            if (domains.Length == 0)
                Console.WriteLine(String.Format("No domains within {0} (recursion depth {1}).", domain.ToDecoratedString(DecoratedStringFlags.SingleLine), recursionDepth));
            else
                Console.WriteLine(String.Format("Got {0} domains.", domains.Length));

            return domains;
        }

        /// <summary>
        /// Sets the name of a domain.
        /// </summary>
        /// <param name="domain">The domain to affect.</param>
        /// <param name="name">The new name.</param>
        private static void SetDomainName(Domain domain, String name)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(name != null);
            // The assigned value is read back from the property, so a setter that refuses or
            // alters the name makes the comparison pick the failure message.
            domain.Name = name;
            String newName = domain.Name;
            Console.WriteLine((newName == name) ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}", domain, newName);
        }
    }
}
