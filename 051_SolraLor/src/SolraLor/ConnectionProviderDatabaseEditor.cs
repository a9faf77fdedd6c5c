using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

namespace SolraLor
{
    /// <summary>
    /// Provides interaction with devices on the network.
    /// </summary>
    internal sealed class ConnectionProviderDatabaseEditor
    {
        /// <summary>
        /// Network manager.
        /// </summary>
        private readonly NetManager _netManager;

        /// <summary>
        /// Domains printer.
        /// </summary>
        private readonly DomainsPrinter _domainsPrinter;

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="netManager">Network manager.</param>
        internal ConnectionProviderDatabaseEditor(NetManager netManager)
        {
            _netManager = netManager;

            // The printer is built from the same manager, so both always read one network table.
            _domainsPrinter = new DomainsPrinter(_netManager);
        }

        /// <summary>
        /// Identifier of the address option.
        /// </summary>
        private const string Address = "domain";

        /// <summary>
        /// Identifier of the name option.
        /// </summary>
        private const string Name = "name";

        /// <summary>
        /// Identifier for net status selection option.
        /// </summary>
        public const string LineStatus = "status";

        /// <summary>
        /// Identifier for sub-domain nesting level option.
        /// </summary>
        public const string Recursion = "recursion";

        /// <summary>
        /// Identifier for verbosity option.
        /// </summary>
        public const string VerboseOut = "verbose";

        /// <summary>
        /// Identifier for the aliases option.
        /// </summary>
        public const string Aliases = "aliases";

        /// <summary>
        /// Identifier for the parameters option.
        /// </summary>
        public const string Parameters = "parameters";

        /// <summary>
        /// Description of the level command block.
        /// </summary>
        public CmdBase TestEmulator
        {
            // A fresh command tree is built on every read of this property, so callers that
            // register it twice get two separate commands.
            get
            {
                return new Cmd
                (
                    "Domain",
                    "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                    DomainAction,
                    new OptionalArgument
                    (
                        Address,
                        "Domain to show info about ('{0}' for local host) {1}.",
                        Host.LocalHost,
                        "(dot-separated, numerical address OR domain name)"
                    ),
                    // Optional
                    new SwitchValueArgument
                    (
                        'n',
                        Name,
                        "Name to set the domain to."
                    ),
                    new SwitchValueArgument
                    (
                        's',
                        LineStatus,
                        "Net status to filter by: {0}.",
                        Enum.GetNames(typeof(NetworkStatus)).AsString(false, false, ",")
                    ),
                    new SwitchValueArgument
                    (
                        'r',
                        Recursion,
                        "Display sub-domains to a given number of recursions (positive number)."
                    ),
                    new SwitchArgument
                    (
                        'v',
                        VerboseOut,
                        "Display verbose information instead of a summary."
                    ),
                    new SwitchArgument
                    (
                        'a',
                        Aliases,
                        "Display only domains that have aliases."
                    ),
                    new SwitchArgument
                    (
                        'p',
                        Parameters,
                        "Display parameters of the domains rather than the domains themselves."
                    )
                );
            }
        }

        /// <summary>
        /// Implementation of the 'domain' command.
        /// </summary>
        /// <param name="userArguments">User arguments.</param>
        private void DomainAction(UserArgumentValues userArguments)
        {
            // Every failure, including a recursion value that does not parse, is reported on the
            // console instead of escaping to the command interpreter.
            try
            {
                var verboseOut = userArguments.ArgumentIsPresent(VerboseOut);

                var showParameters = userArguments.ArgumentIsPresent(Parameters);

                // The status filter stays null when the switch is absent or its value does not
                // parse, and null means no status filter anywhere below.
                NetworkStatus netStatus;
                NetworkStatus? netStatusOptional = null;
                if (userArguments.GetEnumValueForArgument(LineStatus, out netStatus))
                {
                    netStatusOptional = netStatus;
                }

                // Address:
                string address;
                // Not given: show all, or (if given) all aliases
                if (!userArguments.GetValueForArgument(Address, out address))
                {
                    // Without an address, the aliases switch picks between the two listings, and
                    // the name and recursion switches are ignored.
                    if (userArguments.ArgumentIsPresent(Aliases))
                    {
                        // All aliases: show more info, and limit to given net status
                        ShowAliases(showParameters, verboseOut, netStatusOptional);
                    }
                    else
                    {
                        // No address: not aliases, show just top level domains
                        ShowTopLevelDomains(verboseOut, netStatusOptional);
                    }
                    // This return keeps the address-based handling below from running when no
                    // address was given.
                    return;
                }

                // Address given: filter by remaining arguments

                var domain = DomainUtils.ResolveToDomain(address, _netManager);

                // The address could not be resolved
                if (domain == null)
                {
                    // An unresolved address ends the command with no output here.
                    return;
                }

                // Setting the domain's name
                string name;
                // Renaming takes precedence: when a name is given, the status, recursion, aliases
                // and parameters switches are not applied at all.
                if (userArguments.GetValueForArgument(Name, out name))
                {
                    SetName(domain, name);
                    return;
                }

                // All remaining cases involve reading - the domain, its sub-domains or its parameters
                ShowAddressInfo(domain, userArguments, showParameters, verboseOut, netStatusOptional);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }

        /// <summary>
        /// Shows the domains that have alias information.
        /// </summary>
        /// <param name="showParameters">Whether or not to show the parameters of the aliased domain.</param>
        /// <param name="verboseOut">Whether or not verbose output is desired.</param>
        /// <param name="netStatusOptional">If present, net status to further filter by.</param>
        private void ShowAliases(bool showParameters, bool verboseOut, NetworkStatus? netStatusOptional)
        {
            // Both filters run before the count, so the counts printed below already reflect the
            // status filter.
            var aliasedDomains =
                _netManager.Table.AllDomains
                .Where(domain => domain.Aliasing != Domain.NoAlias)
                .Where(domain => netStatusOptional == null || domain.NetStatus == netStatusOptional.Value)
                .ToArray();

            var aliasCount = aliasedDomains.Length;

            // No aliases
            if (aliasCount == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            // Parameters: Show them
            if (showParameters)
            {
                // With the parameters switch, domains are listed through their parameters instead
                // of being printed themselves.
                Console.WriteLine("Querying parameters at {0} aliased domains...", aliasCount);

                ShowParameters(aliasedDomains, verboseOut);
                return;
            }

            // Print the aliased domains
            Console.WriteLine("All aliased domains ({0} in total):", aliasCount);
            _domainsPrinter.Print(aliasedDomains, verboseOut);
        }

        /// <summary>
        /// Shows the top level domains.
        /// </summary>
        /// <param name="verboseOut">Whether or not verbose output is desired.</param>
        /// <param name="netStatusOptional">Net status filter.</param>
        private void ShowTopLevelDomains(bool verboseOut, NetworkStatus? netStatusOptional)
        {
            // Only hosts count as top level here; nested domains are never listed by this path.
            var topLevelDomains = _netManager.Table.Hosts;

            if (netStatusOptional != null)
            {
                // The filtered result is materialised as an array because Length is read for the
                // count line.
                topLevelDomains =
                    (
                        from host in topLevelDomains where host.NetStatus == netStatusOptional.Value select host
                    )
                    .ToArray();
            }

            Console.WriteLine("Top level domains ({0} in total):", topLevelDomains.Length);
            _domainsPrinter.Print(topLevelDomains, verboseOut);
        }

        /// <summary>
        /// Shows information about a device at a given address.
        /// </summary>
        /// <param name="domain">Filtering address.</param>
        /// <param name="userArguments">User arguments.</param>
        /// <param name="showParameters">Whether or not to show the device's parameters.</param>
        /// <param name="verboseOut">Whether or not verbose output is desired.</param>
        /// <param name="netStatusOptional">Net status filter.</param>
        private void ShowAddressInfo(Domain domain, UserArgumentValues userArguments, bool showParameters, bool verboseOut, NetworkStatus? netStatusOptional)
        {
            // Callers must pass a resolved domain and the parsed arguments.
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(userArguments != null);

            // sub-domain recursion
            int? recursionOptional;
            string recursion;
            if (!userArguments.GetValueForArgument(Recursion, out recursion))
            {
                recursionOptional = null;
            }
            else
            {
                // Parsing as uint rejects negative input with an exception, so "-1" reaches the
                // catch in the caller rather than becoming a negative depth. Values above
                // int.MaxValue wrap to negative in the cast, for example 4294967295 becomes -1.
                recursionOptional = (int) uint.Parse(recursion);
            }

            // Addressed device
            var addressedHosts = GetAddressedDomains(domain, recursionOptional, netStatusOptional);
            // An empty result means the status filter removed the addressed domain or nothing lay
            // within the depth; the cause was either silent or already printed by the lookup.
            if (addressedHosts.Length == 0)
            {
                return;
            }

            if (showParameters)
            {
                ShowParameters(addressedHosts, verboseOut);
                return;
            }

            _domainsPrinter.Print(addressedHosts, verboseOut);
        }

        /// <summary>
        /// Shows the parameters of the domains.
        /// </summary>
        /// <param name="domains">Domains with parameters.</param>
        /// <param name="verboseOut">Whether or not verbose output is desired.</param>
        private void ShowParameters(Domain[] domains, bool verboseOut)
        {
            PriroraAssert.Assert(domains != null);

            // One parameters printer serves every domain in the batch and is disposed once after
            // the loop.
            using (var parametersPrinter = new PRIRORA.SolraLor.Diagnostics.Parameters.ParametersPrinter(_netManager))
            {
                foreach (var domain in domains)
                {
                    var addressText = domain.ToDecoratedString(_netManager, DecoratedStringFlags.SingleLine);
                    var paramCount = domain.ParameterCount;
                    // Domains without parameters get a one-line note and are skipped, so the
                    // printer only sees domains with at least one parameter.
                    if (paramCount == 0)
                    {
                        Console.WriteLine("No parameters at " + addressText + ".");
                        continue;
                    }

                    Console.WriteLine("Parameters at {0} ({1} in total):", addressText, paramCount);
                    parametersPrinter.Print(domain.Crud, verboseOut);
                }
            }
        }

        /// <summary>
        /// Resolves the domain at a given domain.
        /// </summary>
        /// <param name="domain">Domain.</param>
        /// <param name="recursionLimit">If set, retrieval of more than one host will be cascaded by this number of recursions.</param>
        /// <param name="netStatusOptional">If present, net status to further filter by.</param>
        /// <returns>The device(s) at the provided address.</returns>
        private Domain[] GetAddressedDomains(Domain domain, int? recursionLimit, NetworkStatus? netStatusOptional)
        {
            PriroraAssert.Assert(domain != null);

            // The addressed domain itself must match the status filter, even when sub-domains are
            // requested; otherwise nothing is returned, whatever its sub-domains hold.
            if (netStatusOptional.HasValue && domain.NetStatus != netStatusOptional.Value)
            {
                return new Domain[] { };
            }

            // Without a recursion value only the addressed domain is returned, with no count line
            // printed.
            if (recursionLimit == null)
            {
                return new[] { domain };
            }

            // Sub-domains are filtered by status again, because matching the parent does not imply
            // each nested domain matches.
            var foundDomains = _netManager.Table.AllDomains
                .NestedWithin(domain.Address, recursionLimit.Value)
                .Where(found => netStatusOptional == null || found.NetStatus == netStatusOptional.Value)
                .ToArray();

            var foundCount = foundDomains.Length;
            if (foundCount == 0)
            {
                Console.WriteLine(
                    "No domains within {0} (recursion depth {1}).",
                    domain.ToDecoratedString(_netManager, DecoratedStringFlags.SingleLine),
                    recursionLimit);
            }
            else
            {
                Console.WriteLine("Got {0} domains.", foundCount);
            }
            return foundDomains;
        }

        /// <summary>
        /// Sets the given device's name.
        /// </summary>
        /// <param name="domain">Domain to set the name for.</param>
        /// <param name="name">Name to set to.</param>
        private static void SetName(Domain domain, string name)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(name != null);

            // Success is judged by reading back the value the assignment expression yields and
            // comparing it to the requested name.
            var success = name == (domain.Name = name);
            Console.WriteLine(success ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}", domain, name);
        }
    }
}
