using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// This class defines methods for printing the contents of network tables.
    /// </summary>
    internal sealed class DirectoryOptions
    {
        /// <summary>
        /// The network manager.
        /// </summary>
        private readonly NetManager netManager;

        /// <summary>
        /// The domains Printer
        /// </summary>
        private readonly PRIRORA.SolraLor.Diagnostics.Domains.DomainsPrinter domainsPrinter;

        /// <summary>
        /// The domain argument name
        /// </summary>
        private const String DomainArgument = "domain";

        /// <summary>
        /// The new domain name argument name
        /// </summary>
        private const String NameArgument = "name";

        /// <summary>
        /// The domain Net Status qualifier argument name.
        /// </summary>
        public const String containerHandle = "status";

        /// <summary>
        /// The recursion argument name.
        /// </summary>
        public const String namesToken = "recursion";

        /// <summary>
        /// The verbose argument name.
        /// </summary>
        public const String reasonID = "verbose";

        /// <summary>
        /// The aliases argument name.
        /// </summary>
        public const String wrapperCollection = "aliases";

        /// <summary>
        /// The parameters argument name
        /// </summary>
        public const String activeContainer = "parameters";

        /// <summary>
        /// Initialises a new instance of the <see cref="DirectoryOptions"/> class.
        /// </summary>
        /// <param name="manager">
        /// The network manager.
        /// </param>
        internal DirectoryOptions(NetManager manager)
        {
            netManager = manager;
            domainsPrinter = new PRIRORA.SolraLor.Diagnostics.Domains.DomainsPrinter(netManager);
        }

        /// <summary>
        /// Gets method for performing this command.
        /// </summary>
        public CmdBase UnregisterPage
        {
            get
            {
                return new Cmd("Domain", "Get domain info and set parameters. Provide no arguments to see all " +
                                        "top level domains.", PerformDomainCommand,
                    new OptionalArgument(DomainArgument, "Domain to show info about ('{0}' for local host) {1}.",
                        Host.ResolveAssistant, "(dot-separated, numerical address OR domain name)"),
                    new SwitchValueArgument('n', NameArgument, "Name to set the domain to."),
                    new SwitchValueArgument('s', containerHandle, "Net status to filter by: {0}.",
                        Enum.GetNames(typeof (NetworkStatus)).AsString(false, false, ",")),
                    new SwitchValueArgument('r', namesToken, "Display sub-domains to a given number of " +
                                                               "recursions (positive number)."),
                    new SwitchArgument('v', reasonID, "Display verbose information instead of a summary."),
                    new SwitchArgument('a', wrapperCollection, "Display only domains that have aliases."),
                    new SwitchArgument('p', activeContainer,
                        "Display parameters of the domains rather than the domains themselves."));
            }
        }

        /// <summary>
        /// Resolves the command arguments and invokes the appropriate action.
        /// </summary>
        /// <param name="arguments">
        /// The argument values.
        /// </param>
        private void PerformDomainCommand(UserArgumentValues arguments)
        {
            // Any exception from argument parsing, resolution or printing is reported as a single
            // console line, so one bad command never ends the interpreter loop.
            try
            {
                Boolean verbose = arguments.ArgumentIsPresent(reasonID);
                Boolean parameters = arguments.ArgumentIsPresent(activeContainer);
                NetworkStatus? statusFilter;
                // The status filter stays null unless the text parses as a NetworkStatus; an
                // unknown status therefore shows every domain rather than failing.
                if (arguments.GetEnumValueForArgument(containerHandle, out NetworkStatus netStatus))
                {
                    statusFilter = netStatus;
                }
                else
                {
                    statusFilter = null;
                }
                String domainText;
                if (arguments.GetValueForArgument(DomainArgument, out domainText))
                {
                    // The resolver is expected to report its own failure; a null result ends the
                    // command without further output.
                    Domain domain = MenuItemLoader.RemoveMenuItem(domainText, netManager);
                    if (domain == null)
                    {
                        return;
                    }

                    String newName;
                    // A rename takes precedence: when a name is given, the listing switches are
                    // ignored for this call.
                    if (arguments.GetValueForArgument(NameArgument, out newName))
                    {
                        RenameDomain(domain, newName);
                    }
                    else
                    {
                        ListDomain(domain, arguments, parameters, verbose, statusFilter);
                    }
                }
                else
                {
                    // The aliases switch only takes effect without a domain argument; with one it
                    // is ignored.
                    if (arguments.ArgumentIsPresent(wrapperCollection))
                    {
                        ListAliasedDomains(parameters, verbose, statusFilter);
                    }
                    else
                    {
                        // The parameters switch is not passed here, so top-level listing always
                        // prints domains, never parameters.
                        ListTopLevelDomains(verbose, statusFilter);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered error: " + ex.Message);
            }
        }

        /// <summary>
        /// Lists all aliased domains.
        /// </summary>
        /// <param name="parameters">
        /// True if and only if parameters should be listed instead of the domains.
        /// </param>
        /// <param name="verbose">
        /// True if and only if verbose information was requested.
        /// </param>
        /// <param name="statusFilter">
        /// Filter by Net Status.
        /// </param>
        private void ListAliasedDomains(Boolean parameters, Boolean verbose, NetworkStatus? statusFilter)
        {
            // Aliasing equal to Domain.NoAlias marks a domain without an alias; the status filter
            // is combined into the same query.
            Domain[] domains = netManager.Table.AllDomains
                .Where(domain => domain.Aliasing != Domain.NoAlias)
                .Where(domain => statusFilter == null || domain.NetStatus == statusFilter.Value)
                .ToArray();

            int numAliases = domains.Length;
            // Returning early avoids printing an empty table and a header with a zero count.
            if (numAliases == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            if (parameters)
            {
                Console.WriteLine("Querying parameters at {0} aliased domains...", numAliases);
                ListParameters(domains, verbose);
            }
            else
            {
                Console.WriteLine("All aliased domains ({0} in total):", numAliases);
                domainsPrinter.Print(domains, verbose);
            }
        }

        /// <summary>
        /// Lists all top level domains.
        /// </summary>
        /// <param name="verbose">
        /// True if and only if information should be displayed in verbose format.
        /// </param>
        /// <param name="statusFilter">
        /// NetworkStatus to filter by.
        /// </param>
        private void ListTopLevelDomains(Boolean verbose, NetworkStatus? statusFilter)
        {
            Host[] hosts = netManager.Table.Hosts;
            if (statusFilter != null)
            {
                // Without a filter the table's own Hosts array is printed directly.
                hosts = hosts.Where(host => host.NetStatus == statusFilter.Value).ToArray();
            }

            Console.WriteLine("Top level domains ({0} in total):", hosts.Length);
            domainsPrinter.Print(hosts, verbose);
        }

        /// <summary>
        /// Lists the selected domain, its sub-domains, or their parameters.
        /// </summary>
        /// <param name="domain">
        /// The selected domain to interrogate.
        /// </param>
        /// <param name="arguments">
        /// The full argument values.
        /// </param>
        /// <param name="parameters">
        /// True if and only if parameters should be listed instead of the domains.
        /// </param>
        /// <param name="verbose">
        /// True if and only if verbose information was requested.
        /// </param>
        /// <param name="statusFilter">
        /// Filter to only include domains of this Net Status
        /// </param>
        private void ListDomain(Domain domain, UserArgumentValues arguments, Boolean parameters,
            Boolean verbose, NetworkStatus? statusFilter)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(arguments != null);

            String token;
            // UInt32.Parse rejects negative or non-numeric depths by throwing, which the command's
            // catch reports; a value above Int32.MaxValue wraps negative in the unchecked cast,
            // e.g. 4294967295 becomes -1.
            Int32? recursions = arguments.GetValueForArgument(namesToken, out token)
                ? (Int32?)(Int32)UInt32.Parse(token)
                : null;
            // A domain that fails the status filter gives an empty array and nothing is printed,
            // with no message.
            Domain[] domains = ResolveDomains(domain, recursions, statusFilter);
            if (domains.Length == 0)
            {
                return;
            }

            if (parameters)
            {
                ListParameters(domains, verbose);
            }
            else
            {
                domainsPrinter.Print(domains, verbose);
            }
        }

        /// <summary>
        /// Lists the parameters of each of the provided domains.
        /// </summary>
        /// <param name="domains">
        /// The domains to list parameters for.
        /// </param>
        /// <param name="verbose">
        /// True if and only if verbose information should be printed.
        /// </param>
        private void ListParameters(Domain[] domains, Boolean verbose)
        {
            PriroraAssert.Assert(domains != null);

            // The parameters printer is disposed once all domains have been printed, so one
            // instance is shared across the loop.
            using (PRIRORA.SolraLor.Diagnostics.Parameters.ParametersPrinter printer =
                new PRIRORA.SolraLor.Diagnostics.Parameters.ParametersPrinter(netManager))
            {
                foreach (Domain domain in domains)
                {
                    String description = domain.ToDecoratedString(DecoratedStringFlags.SingleLine);
                    Int32 count = domain.ParameterCount;
                    // Domains with no parameters get a one-line notice and are skipped instead of
                    // printing an empty table.
                    if (count == 0)
                    {
                        Console.WriteLine("No parameters at " + description + ".");
                        continue;
                    }

                    Console.WriteLine("Parameters at {0} ({1} in total):", description, count);
                    // ClearStore is what the printer receives for this domain's parameters; the
                    // count above comes from ParameterCount.
                    printer.Print(domain.ClearStore, verbose);
                }
            }
        }

        /// <summary>
        /// Resolves the Domains to print.
        /// </summary>
        /// <param name="domain">
        /// The queried domain
        /// </param>
        /// <param name="recursion">
        /// The recursion to print.
        /// </param>
        /// <param name="statusFilter">
        /// Filter parameter.
        /// </param>
        /// <returns>
        /// All domains matching the <paramref name="domain"/>, <paramref name="recursion"/>, and
        /// <paramref name="statusFilter"/>.
        /// </returns>
        private Domain[] ResolveDomains(Domain domain, Int32? recursion, NetworkStatus? statusFilter)
        {
            PriroraAssert.Assert(domain != null);

            // The status filter is checked against the queried domain first, so a non-matching
            // root hides its sub-domains even when they match.
            if (statusFilter.HasValue && domain.NetStatus != statusFilter.Value)
            {
                return new Domain[0];
            }

            // With no recursion argument only the queried domain itself is returned.
            if (recursion == null)
            {
                return new[] { domain };
            }

            // NestedWithin selects domains below the queried address up to the given depth; the
            // status filter then applies to each.
            Domain[] domains = netManager.Table.AllDomains
                .NestedWithin(domain.Address, recursion.Value)
                .Where(nested => statusFilter == null || nested.NetStatus == statusFilter.Value)
                .ToArray();
            if (domains.Length == 0)
            {
                Console.WriteLine("No domains within {0} (recursion depth {1}).", domain.ToDecoratedString(DecoratedStringFlags.SingleLine), recursion);
            }
            else
            {
                Console.WriteLine("Got {0} domains.", domains.Length);
            }

            return domains;
        }

        /// <summary>
        /// Changes the name of the specified domain.
        /// </summary>
        /// <param name="domain">
        /// The domain to rename.
        /// </param>
        /// <param name="newName">
        /// The new name.
        /// </param>
        private static void RenameDomain(Domain domain, String newName)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(newName != null);

            // The getter's value is read back after the set, so
            // comparing it with newName detects a setter that refused or altered the name.
            domain.Name = newName;
            String assignedName = domain.Name;
            if (assignedName == newName)
            {
                Console.WriteLine("Set domain '{0}' name to {1}", domain, assignedName);
            }
            else
            {
                Console.WriteLine("Failed to set domain '{0}' name to {1}", domain, assignedName);
            }
        }
    }

    /// <summary>
    /// This class defines the command level for printing connections on the network.
    /// </summary>
    internal class MemoryDictionary
    {
        /// <summary>
        /// The Argument qualifier string for the node address argument. 
        /// </summary>
        public const String windowID = "(dot-separated, numerical address OR domain name)";

        /// <summary>
        /// The Argument qualifier string for the Host address argument.
        /// </summary>
        public const String containerHeader = "(numerical Host ID OR a name string)";

        /// <summary>
        /// The command level display information.
        /// </summary>
        private readonly CmdLevel commandLevel = new CmdLevel("CONNections", "Commands that interrogate connections on the network.");

        /// <summary>
        /// Initialises a new instance of the <see cref="MemoryDictionary"/> class.
        /// </summary>
        /// <param name="netManager">
        /// The network manager.
        /// </param>
        /// <param name="portsRegistry">
        /// The connection registry.
        /// </param>
        /// <param name="terminalsPrinter">
        /// The connection types printer.
        /// </param>
        internal MemoryDictionary(NetManager netManager, DynamicPortsRegistry portsRegistry, TerminalsPrinter terminalsPrinter)
        {
            // Each printer class adds one command to the 'connections' level; DYN is added before
            // STATic.
            DirectoryTable printers = new DirectoryTable(netManager, portsRegistry, terminalsPrinter);
            commandLevel.AddCmd(printers.DeployDeployment);

            ViewAttribute printer = new ViewAttribute(netManager);
            commandLevel.AddCmd(printer.CloneProcess);
        }

        /// <summary>
        /// Gets the information for the 'connections' command level.
        /// </summary>
        public CmdBase SelectSolution => commandLevel;
    }

    /// <summary>
    /// This class defines methods for printing information about static connections between devices.
    /// </summary>
    internal sealed class ViewAttribute
    {
        /// <summary>
        /// Qualifier string for the 'from device' argument.
        /// </summary>
        private const String FromArgument = "A";

        /// <summary>
        /// Qualifier for the 'to' destination device argument.
        /// </summary>
        private const String ToArgument = "B";

        /// <summary>
        /// The classification argument name.
        /// </summary>
        private const String ClassificationArgument = "classification";

        /// <summary>
        /// The supported signals argument name.
        /// </summary>
        private const String SignalArgument = "signal";

        /// <summary>
        /// Qualifier for the redundancy argument.
        /// </summary>
        private const String RedundancyArgument = "redundancy";

        /// <summary>
        /// The verbose flag argument name.
        /// </summary>
        private const String VerboseArgument = "verbose";

        /// <summary>
        /// The network manager.
        /// </summary>
        private readonly NetManager netManager;

        /// <summary>
        /// Display logic for the network's connections.
        /// </summary>
        private readonly ConnectionsPrinter connectionsPrinter;

        /// <summary>
        /// Initialises a new instance of the <see cref="ViewAttribute"/> class.
        /// </summary>
        /// <param name="manager">
        /// The network manager.
        /// </param>
        internal ViewAttribute(NetManager manager)
        {
            netManager = manager;
            connectionsPrinter = new ConnectionsPrinter(manager);
        }

        /// <summary>
        /// Gets an action to print static connections between devices.
        /// </summary>
        public CmdBase CloneProcess
        {
            get
            {
                return new Cmd("STATic", "Show static connections between devices.", PrintConnections,
                    new OptionalArgument(FromArgument,
                        "From device {0}."
                        , MemoryDictionary.containerHeader),
                    new OptionalArgument(ToArgument,
                        "To device {0}."
                        , MemoryDictionary.containerHeader),
                    new SwitchValueArgument('c', ClassificationArgument,
                        "Classification of the connection."),
                    new SwitchValueArgument('s', SignalArgument,
                        "Signals supported by the connection(s)."),
                    new SwitchValueArgument('r', RedundancyArgument,
                        "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                    new SwitchArgument('v', VerboseArgument,
                        "Display verbose information instead of a summary."));
            }
        }

        /// <summary>
        /// Resolves the command input, and prints to the Console.
        /// </summary>
        /// <param name="arguments">
        /// The argument values.
        /// </param>
        private void PrintConnections(UserArgumentValues arguments)
        {
            try
            {
                // This stays Default when no 'from' device is given, so the 'to' check below
                // compares against Default, which it already rejects.
                HostID fromHost = HostID.Default;

                // Narrow connections to those touching the specified 'from' Host...
                IEnumerable<Connection> connections = netManager.Table.Connections;
                String fromText;
                if (arguments.GetValueForArgument(FromArgument, out fromText))
                {
                    // Address.FullyMasked is passed so the text resolves to the whole device
                    // rather than a nested domain; HostID.Default marks a failed resolution.
                    fromHost = netManager.Table.Resolve(fromText, Address.FullyMasked).HostID;
                    if (fromHost.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '" + fromText + "'");
                        return;
                    }

                    // Each Where wraps the previous sequence lazily, so no filter runs until the
                    // printer enumerates the result inside this try block.
                    connections = connections.Where(connection =>
                        connection.NetID.TerminatesAtHost(fromHost));
                }

                String toText;
                // An empty 'to' argument is treated the same as an absent one.
                if (arguments.GetValueForArgument(ToArgument, out toText) && toText.Length > 0)
                {
                    HostID toHost = netManager.Table.Resolve(toText, Address.FullyMasked).HostID;
                    // An unresolved 'to' device or one equal to the 'from' device adds no filter,
                    // so the command still lists everything that touches the 'from' device instead
                    // of stopping.
                    if (!toHost.Equals(HostID.Default) && !toHost.Equals(fromHost))
                    {
                        connections = connections.Where(connection =>
                            connection.NetID.TerminatesAtHost(toHost));
                    }
                }

                String classification;
                if (arguments.GetValueForArgument(ClassificationArgument, out classification))
                {
                    // Classification is matched by exact, case-sensitive comparison of the enum's
                    // name, so text that names no classification yields an empty list rather than
                    // an error.
                    connections = connections.Where(connection => connection.Classification.ToString().Equals(classification));
                }

                Signals signals;
                if (arguments.GetEnumValueForArgument(SignalArgument, out signals))
                {
                    // CarriesSignalTypes decides how a combined signals value is matched; this
                    // command only passes through what the user parsed.
                    connections = connections.Where(connection => connection.CarriesSignalTypes(signals));
                }

                RedundancyRank redundancy;
                if (arguments.GetEnumValueForArgument(RedundancyArgument, out redundancy))
                {
                    // The redundancy filter is only applied when the argument parses as a
                    // RedundancyRank; an unparseable value leaves connections unfiltered.
                    connections = connections.Where(connection => connection.Redundancy.Equals(redundancy));
                }

                Boolean verbose = arguments.ArgumentIsPresent(VerboseArgument);
                connectionsPrinter.Print(connections, verbose);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error printing static connections: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// This class defines methods for printing information about dynamic connection ports.
    /// </summary>
    internal sealed class DirectoryTable
    {
        /// <summary>
        /// Qualifier for the Host ID filter.
        /// </summary>
        private const String IdArgument = "Id";

        /// <summary>
        /// The network manager.
        /// </summary>
        private readonly NetManager netManager;

        /// <summary>
        /// The connection registry.
        /// </summary>
        private readonly DynamicPortsRegistry portsRegistry;

        /// <summary>
        /// Display logic for the registered dynamic ports.
        /// </summary>
        private readonly TerminalsPrinter terminalsPrinter;

        /// <summary>
        /// Initialises a new instance of the <see cref="DirectoryTable"/> class.
        /// </summary>
        /// <param name="manager">
        /// The network manager.
        /// </param>
        /// <param name="registry">
        /// The connection registry.
        /// </param>
        /// <param name="printer">
        /// The connection types printer.
        /// </param>
        internal DirectoryTable(NetManager manager, DynamicPortsRegistry registry,
            TerminalsPrinter printer)
        {
            netManager = manager;
            portsRegistry = registry;
            terminalsPrinter = printer;
        }

        /// <summary>
        /// Gets an action to print dynamic ports registered against devices.
        /// </summary>
        public CmdBase DeployDeployment
        {
            get
            {
                return new Cmd("DYN", "Show dynamic connection ports registered against devices.", PrintDynamicPorts,
                    new OptionalArgument(IdArgument, "ID of the device to filter by {0}",
                        MemoryDictionary.containerHeader));
            }
        }

        /// <summary>
        /// Resolves the command arguments, and prints dynamic ports to the Console.
        /// </summary>
        /// <param name="arguments">
        /// The argument values.
        /// </param>
        private void PrintDynamicPorts(UserArgumentValues arguments)
        {
            try
            {
                IEnumerable<Terminal> terminals =
                    portsRegistry.AllRegisteredDynamicPorts.AsEnumerable();
                String hostText;
                // An empty ID argument lists ports for all devices.
                if (arguments.GetValueForArgument(IdArgument, out hostText) && hostText.Length > 0)
                {
                    HostID hostID = netManager.Table.Resolve(hostText, Address.FullyMasked).HostID;
                    // HostID.Default marks an unresolved device, which ends the command instead of
                    // showing every port.
                    if (hostID.Equals(HostID.Default))
                    {
                        Console.WriteLine($"Failed to resolve host {hostText}.");
                        return;
                    }

                    // The filter is lazy and runs only when the printer enumerates it, still
                    // inside this try block.
                    terminals = terminals.Where(dynamicTerminal =>
                        dynamicTerminal.HostID.Equals(hostID));
                }

                terminalsPrinter.Print(terminals);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error printing connections: " + ex.Message);
            }
        }
    }
}
