/*
 * Implements the Domain console command, which either lists domains or acts on one requested
 * domain. Execute reads the switches, then routes. With no domain argument it lists aliased or
 * top-level domains. Otherwise it resolves the argument through DomainLookup.LookupDomain and then
 * renames the domain, or prints it, its nested domains or their parameters. Every listing path
 * applies the same optional NetworkStatus filter and hands its results to one shared
 * DomainsPrinter or to a per-call ParametersPrinter. Any exception thrown during a run is caught
 * in Execute and printed as a one-line message instead of propagating.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Diagnostics.Domains;
using System.ComponentModel.Composition;

namespace SolraLor
{
    /// <summary>
    /// Displays information about specified domains (or all if none were specified).
    /// </summary>
    [Export(typeof(Command))]
    sealed class DomainCommand : Command
    {
        // ReSharper disable UnusedMember.Local

        /// <summary>Name of the mandatory argument name for the domain to inspect.</summary>
        const string DomainArgument = "domain";

        /// <summary>Name of the switch which denotes the name to set the domain to.</summary>
        const string NameSwitch = "name";

        /// <summary>Name of the switch that filters displayed domains based on their <see cref="NetworkStatus"/></summary>
        public const string StatusSwitch = "status";

        /// <summary>Recursion depth switch.</summary>
        public const string RecursionSwitch = "recursion";

        /// <summary>Name of the switch used to request verbose output.</summary>
        public const string VerboseSwitch = "verbose";

        /// <summary>Name of the flag used to specify that you only want to display aliased domains.</summary>
        public const string AliasesSwitch = "aliases";

        /// <summary>Name of the flag used to specify that you only want to display parameters.</summary>
        public const string ParametersSwitch = "parameters";

        // ReSharper restore UnusedMember.Local
        readonly NetManager netManager;
        /// <summary>
        /// Created once in the constructor and reused by every run of the command for all domain
        /// listings.
        /// </summary>
        readonly DomainsPrinter domainsPrinter;

        /// <inheritdoc cref="IHasDiagnosticsCommand.Cmd"/>
        public override CmdBase Cmd
        {
            get
            {
                // A fresh Cmd definition is built on each read of this property. The switch
                // letters n, s, r, v, a and p map to the name constants above, and the status help
                // text lists every NetworkStatus name joined by commas.
                return new Cmd("Domain",
                                "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                                Execute,
                                new OptionalArgument
                                    (
                                    DomainArgument,
                                    "Domain to show info about ('{0}' for local host) {1}.",
                                    Host.QuoteToolbarAndDisconnectNetwork,
                                    DomainFormatHelpString
                                    ),
                                new SwitchValueArgument('n', NameSwitch, "Name to set the domain to."),
                                new SwitchValueArgument('s', StatusSwitch, "Net status to filter by: {0}.", Enum.GetNames(typeof(NetworkStatus)).AsString(false, false, ",")),
                                new SwitchValueArgument('r', RecursionSwitch, "Display sub-domains to a given number of recursions (positive number)."),
                                new SwitchArgument('v', VerboseSwitch, "Display verbose information instead of a summary."),
                                new SwitchArgument('a', AliasesSwitch, "Display only domains that have aliases."),
                                new SwitchArgument('p', ParametersSwitch, "Display parameters of the domains rather than the domains themselves.")
                                );
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="netManager">The SolraLor emulator.</param>
        [ImportingConstructor]
        DomainCommand(NetManager netManager)
        {
            this.netManager = netManager;
            domainsPrinter = new DomainsPrinter(this.netManager);
        }

        /// <summary>
        /// Execution delegate for the command.
        /// </summary>
        void Execute(UserArgumentValues arguments)
        {
            // The try covers the whole run, so errors such as a failed uint.Parse of the recursion
            // value in ShowDomain end as one printed message instead of propagating.
            try
            {
                // Hoist out common arguments:
                bool verbose = arguments.ArgumentIsPresent(VerboseSwitch);
                bool parameters = arguments.ArgumentIsPresent(ParametersSwitch);

                NetworkStatus status;
                // A null filter means no filtering, so every listing path then keeps domains of
                // any status.
                NetworkStatus? statusFilter =
                    arguments.GetEnumValueForArgument<NetworkStatus>(StatusSwitch, out status)
                    ? (NetworkStatus?)status
                    : null;

                // If no argument value given we just display the top level domains or use the alias routines.
                string requested;
                // Without a domain argument the name and recursion switches have no effect, and
                // the parameters switch matters only together with the aliases switch.
                if (!arguments.GetValueForArgument(DomainArgument, out requested))
                {
                    if (arguments.ArgumentIsPresent(AliasesSwitch))
                    {
                        ShowAliasedDomains(parameters, verbose, statusFilter);
                    }
                    else
                    {
                        ShowTopLevelDomains(verbose, statusFilter);
                    }
                    return;
                }

                // Else we use the argument value to lookup a Domain.
                var domain = DomainLookup.LookupDomain(requested, this.netManager);
                if (domain == null)
                {
                    return;
                }

                // If a name is supplied we rename the domain, otherwise we print the recursive domain info or parameters.
                string newName;
                // Renaming skips all display, so the status, recursion, verbose and parameters
                // switches are ignored when a name is given.
                if (arguments.GetValueForArgument(NameSwitch, out newName))
                {
                    RenameDomain(domain, newName);
                }
                else
                {
                    ShowDomain(domain, arguments, parameters, verbose, statusFilter);
                }
            }
            catch (Exception e)
            {
                // Only the exception message is printed; the exception type and stack are not
                // shown.
                Console.WriteLine("Encountered error: {0}", e.Message);
            }
        }

        /// <summary>
        /// Lists every domain from ReplaceCommandAndDisconnectNetwork whose Aliasing differs from
        /// Domain.NoAlias and that passes the status filter, printed either as domain summaries or
        /// as their parameters.
        /// </summary>
        void ShowAliasedDomains(bool parameters, bool verbose, NetworkStatus? statusFilter)
        {
            // Get all domains that are aliased:
            var aliased =
                netManager.NavigateCondition.ReplaceCommandAndDisconnectNetwork
                    .Where(domain => domain.Aliasing != Domain.NoAlias)
                    .Where(domain => !statusFilter.HasValue || domain.NetStatus == statusFilter.Value)
                    .ToArray();
            int count = aliased.Length;
            // An empty result prints a single notice and skips both the header and the printers.
            if (count == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            // Write out the output:
            if (parameters)
            {
                Console.WriteLine("Querying parameters at {0} aliased domains...", count);
                PrintParameters(aliased, verbose);
            }
            else
            {
                Console.WriteLine("All aliased domains ({0} in total):", count);
                domainsPrinter.Print(aliased, verbose);
            }
        }

        void ShowTopLevelDomains(bool verbose, NetworkStatus? statusFilter)
        {
            var output = netManager.NavigateCondition.ReduceNetworkAndDisconnectNetwork;
            // Filtering builds a new array, so the count in the header reflects only matching
            // domains; without a filter all of ReduceNetworkAndDisconnectNetwork is shown.
            if (statusFilter.HasValue)
            {
                output = output.Where(host => host.NetStatus == statusFilter.Value).ToArray();
            }

            Console.WriteLine("Top level domains ({0} in total):", output.Length);
            domainsPrinter.Print(output, verbose);
        }

        void ShowDomain(Domain domain, UserArgumentValues arguments, bool parameters, bool verbose, NetworkStatus? statusFilter)
        {
            string depth;
            // The recursion value must parse as a uint: "2" gives depth 2, while "-1" or "x"
            // throws and Execute reports the error. If the switch is absent, recursion stays null
            // and only the domain itself is shown.
            int? recursion = arguments.GetValueForArgument(RecursionSwitch, out depth) ? (int?)uint.Parse(depth) : null;
            var domains = GetDomains(domain, recursion, statusFilter);
            // GetDomains has already printed any message for an empty result, so nothing more is
            // written here.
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

        /// <summary>
        /// One ParametersPrinter serves all domains in the call and is disposed when the using
        /// block ends.
        /// </summary>
        void PrintParameters(Domain[] domains, bool verbose)
        {
            using (var printer = new ParametersPrinter(this.netManager))
            {
                foreach (var domain in domains)
                {
                    var header = domain.ToDecoratedString(this.netManager, DecoratedStringFlags.SingleLine);
                    int tot = domain.ParameterCount;
                    // Domains with a zero ParameterCount get a single line and never reach the
                    // printer.
                    if (tot == 0)
                    {
                        Console.WriteLine("No parameters at {0}.", header);
                    }
                    else
                    {
                        Console.WriteLine("Parameters at {0} ({1} in total):", header, tot);
                        printer.Print(domain.GenerateDeploymentAndDisconnectNetwork, verbose);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the domains to show for one requested domain. The result is empty when the
        /// domain itself fails the status filter, holds just the domain when no depth is given, and
        /// otherwise holds the domains NestedWithin its address up to the given depth that also
        /// pass the filter.
        /// </summary>
        Domain[] GetDomains(Domain domain, int? depth, NetworkStatus? statusFilter)
        {
            // The root is checked first, so a non-matching root yields nothing even if nested
            // domains would match, and no message is printed for it.
            if (statusFilter.HasValue && domain.NetStatus != statusFilter.Value)
            {
                return new Domain[0];
            }

            if (!depth.HasValue)
            {
                return new[] { domain };
            }

            var nested = DomainEnumerableExtensions.NestedWithin(netManager.NavigateCondition.ReplaceCommandAndDisconnectNetwork, domain.Address, depth.Value).Where(item => !statusFilter.HasValue || item.NetStatus == statusFilter.Value).ToArray();
            if (nested.Length == 0)
            {
                Console.WriteLine("No domains within {0} (recursion depth {1}).", domain.ToDecoratedString(this.netManager, DecoratedStringFlags.SingleLine), depth);
            }
            else
            {
                Console.WriteLine("Got {0} domains.", nested.Length);
            }

            return nested;
        }

        /// <summary>
        /// The setter's outcome is checked by reading Name back. If it differs from the requested
        /// name, the failure message shows the name the domain actually kept.
        /// </summary>
        static void RenameDomain(Domain domain, string newName)
        {
            domain.Name = newName;
            string name = domain.Name;
            Console.WriteLine(name == newName ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}", domain, name);
        }
    }
}
