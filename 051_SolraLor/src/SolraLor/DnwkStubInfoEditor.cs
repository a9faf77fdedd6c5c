/*
 * Builds the console commands that inspect a network model held by a NetManager: a "Domain"
 * command and a "CONNections" command level that groups the "STATic" and "DYN" commands. Each
 * command property returns a Cmd that binds argument declarations to a private handler. When the
 * command runs, the handler reads the parsed argument values, narrows a collection from
 * netManager.Table or the dynamic port registry, and passes the result to a printer object.
 * Handlers catch every exception and print its message. NetworkConverterPaneEditor creates the two
 * connection editors and registers their commands on its level when it is constructed.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Serves the Domain command: it keeps the NetManager and one DomainsPrinter built from it, and
    /// the Cmd from ViewMemory dispatches to HandleDomainCommand.
    /// </summary>
    internal sealed class StubInfoPaneEditor
    {
        /// <summary>
        /// These strings are the long switch names declared in ViewMemory and also the keys
        /// HandleDomainCommand uses to read values, so renaming one changes both the command line
        /// and the lookups.
        /// </summary>
        public const string currentWindow = "status";
        public const string parentNames = "recursion";
        public const string versionSet = "verbose";
        public const string wrapperToken = "aliases";
        public const string rootWindow = "parameters";

        private const string DomainArg = "domain";
        private const string NameArg = "name";

        private readonly NetManager netManager;
        private readonly DomainsPrinter domainsPrinter;

        internal StubInfoPaneEditor(NetManager manager)
        {
            netManager = manager;
            domainsPrinter = new DomainsPrinter(netManager);
        }

        /// <summary>
        /// Each get builds a new Cmd; the -s help text lists every NetworkStatus name joined by
        /// commas.
        /// </summary>
        public CmdBase ViewMemory
        {
            get
            {
                return new Cmd("Domain", "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                    HandleDomainCommand,
                    new OptionalArgument(DomainArg, "Domain to show info about ('{0}' for local host) {1}.",
                        Host.AddFileAndSplitFunction, "(dot-separated, numerical address OR domain name)"),
                    new SwitchValueArgument('n', NameArg, "Name to set the domain to."),
                    new SwitchValueArgument('s', currentWindow, "Net status to filter by: {0}.",
                        Enum.GetNames(typeof(NetworkStatus)).AsString(false, false, ",")),
                    new SwitchValueArgument('r', parentNames, "Display sub-domains to a given number of recursions (positive number)."),
                    new SwitchArgument('v', versionSet, "Display verbose information instead of a summary."),
                    new SwitchArgument('a', wrapperToken, "Display only domains that have aliases."),
                    new SwitchArgument('p', rootWindow, "Display parameters of the domains rather than the domains themselves."));
            }
        }

        //------------private stuff---------------------------------

        private void HandleDomainCommand(UserArgumentValues args)
        {
            // Exceptions from any step, such as uint.Parse in PrintDomainInfo, end up here and are
            // printed rather than thrown back to the caller.
            try
            {
                var verbose = args.ArgumentIsPresent(versionSet);
                var showParameters = args.ArgumentIsPresent(rootWindow);
                // status stays null when -s is absent or GetEnumValueForArgument returns false,
                // and null means no status filter in every method below.
                NetworkStatus? status = null;
                if (args.GetEnumValueForArgument(currentWindow, out NetworkStatus value))
                    status = value;

                // Without a domain argument, -a chooses between aliased and top-level listings; -n
                // and -r are ignored on this path, and -p only matters together with -a.
                if (!args.GetValueForArgument(DomainArg, out string domainName))
                {
                    if(args.ArgumentIsPresent(wrapperToken))
                        PrintAliasedDomains(showParameters, verbose, status);
                    else
                        PrintTopLevelDomains(verbose, status);
                    return;
                }
                var root = ConnectionManagerPaneEditor.ListDomain(domainName, netManager);
                // A null result ends the command and this method prints nothing more.
                if (root == null)
                    return;

                // -n takes priority: a rename prints nothing about the domain, and the display
                // switches are ignored.
                if (args.GetValueForArgument(NameArg, out string newName))
                    SetDomainName(root, newName);
                else
                    PrintDomainInfo(root, args, showParameters, verbose, status);
            }
            catch(Exception e)
            {
                Console.WriteLine("Encountered error: " + e.Message);
            }
        }

        private void PrintAliasedDomains(bool showParameters, bool verbose, NetworkStatus? status)
        {
            // get all aliased domains, filter on status if need be
            var aliasedDomains = netManager.Table.AllDomains.Where(d => d.Aliasing != Domain.NoAlias)
                                                           .Where(d => !status.HasValue ||
                                                                    d.NetStatus == status.Value)
                                                           .ToArray();
            // ToArray has already fixed the set, so the count printed and the domains printed come
            // from the same snapshot.
            var dCount = aliasedDomains.Length;
            if (dCount == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            if(showParameters) // show parameters
            {
                Console.WriteLine("Querying parameters at {0} aliased domains...", dCount);
                PrintParameters(aliasedDomains, verbose);
            }
            else
            {
                Console.WriteLine("All aliased domains ({0} in total):", dCount);
                domainsPrinter.Print(aliasedDomains, verbose);
            }
        }

        private void PrintTopLevelDomains(bool verbose, NetworkStatus? status)
        {
            var hosts = netManager.Table.Hosts;
            // The table's host array is replaced only when a status is given; ToArray keeps hosts
            // an array so that Length works for the count.
            if (status.HasValue)
                hosts = hosts.Where(h => h.NetStatus == status.Value).ToArray();

            Console.WriteLine("Top level domains ({0} in total):", hosts.Length);
            domainsPrinter.Print(hosts, verbose);
        }

        private void PrintDomainInfo(Domain domain, UserArgumentValues args, bool showParameters, bool verbose, NetworkStatus? status)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(args != null);

            // "-r 3" gives recursion 3; text that is negative or not a number makes uint.Parse
            // throw, which the catch in HandleDomainCommand reports.
            int? recursion = args.GetValueForArgument(parentNames, out var recString) ? 
                (int?)uint.Parse(recString) :
                null;

            // GetDomains prints its own count message, so an empty result just returns here.
            var domains = GetDomains(domain, recursion, status);
            if (domains.Length == 0)
                return;

            if(showParameters)
                PrintParameters(domains, verbose);
            else
                domainsPrinter.Print(domains, verbose);
        }

        private void PrintParameters(Domain[] domains, bool verbose)
        {
            PriroraAssert.Assert(domains != null);

            // A single ParametersPrinter serves every domain and is disposed once the loop ends.
            using (var parametersPrinter = new ParametersPrinter(netManager))
            {
                foreach (var d in domains)
                {
                    var dName = d.ToDecoratedString(DecoratedStringFlags.SingleLine);
                    var pCount = d.ParameterCount;
                    // A domain without parameters still gets a line, and the loop moves on to the
                    // next domain.
                    if (pCount == 0)
                    {
                        Console.WriteLine("No parameters at " + dName + ".");
                        continue;
                    }
                    Console.WriteLine("Parameters at {0} ({1} in total):", dName, pCount);
                    parametersPrinter.Print(d.UncheckStoreAndSplitFunction, verbose);
                }
            }
        }

        /// <summary>
        /// Checks the root against the status filter first; a root that fails returns an empty
        /// array with no message, even when a recursion depth is given.
        /// </summary>
        private Domain[] GetDomains(Domain domain, int? recursion, NetworkStatus? status)
        {
            PriroraAssert.Assert(domain != null);

            if (status.HasValue && domain.NetStatus != status.Value)
                return new Domain[0];

            // Without -r, only the root itself is returned.
            if (!recursion.HasValue)
                return new[] {domain};

            // With -r, the domains nested within the root's address up to that depth are each
            // filtered by status.
            var domains = netManager.Table.AllDomains.NestedWithin(domain.Address, recursion.Value)
                               .Where(d => !status.HasValue || d.NetStatus == status.Value)
                               .ToArray();
            if (domains.Length == 0)
                Console.WriteLine("No domains within {0} (recursion depth {1}).",
                                  domain.ToDecoratedString(DecoratedStringFlags.SingleLine), recursion);
            else
                Console.WriteLine("Got {0} domains.", domains.Length);

            return domains;
        }

        /// <summary>
        /// Reads Name back after assigning it and compares it with the request, so a setter that
        /// rejects or changes the value is reported as a failure and shows the name that actually
        /// took effect.
        /// </summary>
        private static void SetDomainName(Domain domain, string newName)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(newName != null);

            domain.Name = newName;
            var result = domain.Name;
            Console.WriteLine(result == newName ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}",
                              domain, result);
        }
    }

    /// <summary>
    /// Builds the CONNections command level once, in the constructor, with the DYN and STATic
    /// commands added; ExtractDrive returns that same level instance every time.
    /// </summary>
    internal class NetworkConverterPaneEditor
    {
        public const string valuesDisposed = "(dot-separated, numerical address OR domain name)";
        public const string currentPath = "(numerical Host ID OR a name string)";  

        private readonly CmdLevel connectionsLevel = new CmdLevel(
            "CONNections",
            "Commands that interrogate connections on the network.");

        internal NetworkConverterPaneEditor(NetManager manager,
                                            DynamicPortsRegistry dynamicPorts,
                                            TerminalsPrinter terminalsPrinter)
        {
            var pInfo = new MemoryTreePaneEditor(manager, dynamicPorts, terminalsPrinter);
            connectionsLevel.AddCmd(pInfo.DeployDeployment);

            var connInfo = new NetworkStackPaneEditor(manager);
            connectionsLevel.AddCmd(connInfo.RegisterAddin);
        }

        public CmdBase ExtractDrive
        {
            get
            {
                return connectionsLevel;
            }
        }
    }

    /// <summary>
    /// Serves the STATic command, printing connections from netManager.Table through a
    /// ConnectionsPrinter built in the constructor.
    /// </summary>
    internal sealed class NetworkStackPaneEditor
    {
        private const string FromArg = "A";
        private const string ToArg = "B";
        private const string ClassificationArg = "classification";
        private const string SignalArg = "signal";
        private const string RedundancyArg = "redundancy";
        private const string VerboseArg = "verbose";

        private readonly NetManager netManager;
        private readonly ConnectionsPrinter connectionsPrinter;

        internal NetworkStackPaneEditor(NetManager manager)
        {
            netManager = manager;
            connectionsPrinter = new ConnectionsPrinter(manager);
        }

        public CmdBase RegisterAddin
        {
            get
            {
                // The positional names "A" and "B" are written literally here and in
                // PrintStaticConnections, matching FromArg and ToArg.
                return new Cmd("STATic", "Show static connections between devices.",
                    PrintStaticConnections,
                    new OptionalArgument("A", "From device {0}.", "(numerical Host ID OR a name string)"),
                    new OptionalArgument("B", "To device {0}.", "(numerical Host ID OR a name string)"),
                    new SwitchValueArgument('c', ClassificationArg, "Classification of the connection."),
                    new SwitchValueArgument('s', SignalArg, "Signals supported by the connection(s)."),
                    new SwitchValueArgument('r', RedundancyArg, "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                    new SwitchArgument('v', VerboseArg, "Display verbose information instead of a summary."));
            }
        }


        /// <summary>
        /// Starts from all connections and adds a lazy Where for each supplied filter, so the
        /// filters only run when connectionsPrinter.Print enumerates; errors raised then are caught
        /// below as well.
        /// </summary>
        private void PrintStaticConnections(UserArgumentValues args)
        {
            try
            {
                var cons = netManager.Table.Connections;
                // from stays HostID.Default when A is absent, and the B check compares against it.
                HostID from = HostID.Default;                               
                if (args.GetValueForArgument("A", out var fromString))
                {
                    from = netManager.Table.Resolve(fromString, Address.FullyMasked).HostID;
                    // A Default HostID from Resolve means the name was not found, so the command
                    // stops with a message.
                    if(from.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '" + fromString + "'");
                        return;
                    }
                    cons = cons.Where(c => c.NetID.TerminatesAtHost(from));
                }
                // An empty B is skipped, and an unresolved B adds no filter and prints no message;
                // for A=5 and B=5 only the A filter applies, since every remaining connection
                // already ends at host 5.
                if (args.GetValueForArgument("B", out string toString) && toString.Length > 0)
                {
                    var to = netManager.Table.Resolve(toString, Address.FullyMasked).HostID;
                    if(!to.Equals(HostID.Default) && !to.Equals(from))
                        cons = cons.Where(c => c.NetID.TerminatesAtHost(to));
                }

                // The classification must equal the enum value's ToString exactly, case included.
                if (args.GetValueForArgument(ClassificationArg, out string classification))
                    cons = cons.Where(c => c.Classification.ToString().Equals(classification));

                if (args.GetEnumValueForArgument(SignalArg, out Signals requiredSignals))
                    cons = cons.Where(c => c.CarriesSignalTypes(requiredSignals));
                if (args.GetEnumValueForArgument(RedundancyArg, out RedundancyRank requiredRedundancy))
                    cons = cons.Where(c => c.Redundancy.Equals(requiredRedundancy));

                var verbose = args.ArgumentIsPresent(VerboseArg);
                connectionsPrinter.Print(cons, verbose);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error printing static connections: " + e.Message);
            }
        }
    }


    /// <summary>
    /// Serves the DYN command, listing ports from the DynamicPortsRegistry through the
    /// TerminalsPrinter passed to the constructor.
    /// </summary>
    internal sealed class MemoryTreePaneEditor
    {
        private const string IdArg = "Id";

        private readonly NetManager netManager;
        private readonly DynamicPortsRegistry dynamicPortsRegistry;
        private readonly TerminalsPrinter terminalsPrinter;

        internal MemoryTreePaneEditor(NetManager manager, DynamicPortsRegistry dynamicPorts, TerminalsPrinter printer)
        {
            this.netManager = manager;
            this.dynamicPortsRegistry = dynamicPorts;
            this.terminalsPrinter = printer;
        }

        public CmdBase DeployDeployment
        {
            get
            {
                return new Cmd("DYN", "Show dynamic connection ports registered against devices.",
                    PrintDynamicPorts,
                    new OptionalArgument(IdArg, "ID of the device to filter by {0}", "(numerical Host ID OR a name string)"));
            }
        }

        private void PrintDynamicPorts(UserArgumentValues args)
        {
            try
            {
                // AsEnumerable lets ports be reassigned to the Where query below without changing
                // its declared type.
                var ports = dynamicPortsRegistry.AllRegisteredDynamicPorts.AsEnumerable();
                // An empty Id counts as absent, so all registered ports are printed.
                if (args.GetValueForArgument(IdArg, out string device) && 
                    device.Length > 0)
                {
                    var hostID = netManager.Table.Resolve(device, Address.FullyMasked).HostID;
                    // An unresolved host prints a message and nothing is listed.
                    if (hostID.Equals(HostID.Default))
                    {
                        Console.WriteLine(string.Format("Failed to resolve host {0}.", device));
                        return;
                    }
                    ports = ports.Where(p => p.HostID.Equals(hostID));
                }

                terminalsPrinter.Print(ports);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error printing connections: " + e.Message);
            }
        }
    }
}
