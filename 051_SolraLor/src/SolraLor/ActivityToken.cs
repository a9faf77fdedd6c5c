/*
 * Builds a "CONNections" command level that holds two commands for querying network connections
 * and printing the filtered results. ActivityToken creates a dynamic-ports command and a
 * static-connections command, adds each one's definition to its level, and exposes that level
 * through Model. When a command runs, its handler starts from the full set held by the shared
 * NetManager table or the dynamic ports registry. It narrows that set with LINQ filters built from
 * the user's arguments and hands the result to a printer. Host text is resolved through the table,
 * and a result equal to HostID.Default counts as unresolved.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Connections;
    using PRIRORA.SolraLor.Diagnostics.Connections;
    using PRIRORA.NetworkTypes.IODevice;

    // ReSharper disable once RedundantNameQualifier -- Avoid issues due to C#'s "using" gone wild...
    using Signals = PRIRORA.SolraLor.Signals;

    internal class ActivityToken
    {
        public const string domainFormat = "(dot-separated, numerical address OR domain name)";
        /// <summary>
        /// Substituted into the help text of every host argument in both commands below.
        /// </summary>
        public const string hostFormat = "(numerical Host ID OR a name string)";

        /// <summary>
        /// One level per ActivityToken; Model returns this same instance, so commands added in the
        /// constructor are what callers see.
        /// </summary>
        private readonly CmdLevel tokenLevel = new CmdLevel(
                "CONNections",
                "Commands that interrogate connections on the network.");

        internal ActivityToken(NetManager netMgr, DynamicPortsRegistry dynamicsReg, TerminalsPrinter termPrinter)
        {
            // DefModel builds a new Cmd on each get, so the definitions added here are fixed
            // snapshots taken once at construction.
            var children = new DynamicConnectionsCommand(netMgr, dynamicsReg, termPrinter);
            this.tokenLevel.AddCmd(children.DefModel);
            var valueElements = new StaticConnectionsCommand(netMgr);
            this.tokenLevel.AddCmd(valueElements.DefModel);
        }

        public CmdBase Model
        {
            get
            {
                return this.tokenLevel;
            }
        }
    }

    /// <summary>
    /// Implements "STATic": lists connections from the NetManager table, optionally narrowed by
    /// endpoints, classification, signals and redundancy.
    /// </summary>
    internal sealed class StaticConnectionsCommand
    {
        /// <summary>
        /// These names are both the argument keys in DefModel and the lookup keys in ProcessToken,
        /// so the two uses must stay identical.
        /// </summary>
        private const string srcDevice = "A";
        private const string dstDevice = "B";
        private const string classification = "classification";
        private const string signal = "signal";
        private const string redundancy = "redundancy";
        private const string verbose = "verbose";

        private readonly NetManager netMgr;
        private readonly ConnectionsPrinter printer;

        internal StaticConnectionsCommand(NetManager netMgr)
        {
            this.netMgr = netMgr;
            this.printer = new ConnectionsPrinter(netMgr);
        }

        public CmdBase DefModel
        {
            get
            {
                return new Cmd(
                    "STATic",
                    "Show static connections between devices.",
                    this.ProcessToken,
                    new OptionalArgument(
                        srcDevice,
                        "From device {0}.",
                        ActivityToken.hostFormat),
                    new OptionalArgument(
                        dstDevice,
                        "To device {0}.",
                        ActivityToken.hostFormat),
                    new SwitchValueArgument(
                        'c',
                        classification,
                        "Classification of the connection."),
                    new SwitchValueArgument(
                        's',
                        signal,
                        "Signals supported by the connection(s)."),
                    new SwitchValueArgument(
                        'r',
                        redundancy,
                        "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                    new SwitchArgument(
                        'v',
                        verbose,
                        "Display verbose information instead of a summary."));
            }
        }

        /// <summary>
        /// Each Where only wraps the sequence and nothing is evaluated until the printer enumerates
        /// it, so predicate exceptions also surface inside Print, which is still within the try.
        /// </summary>
        private void ProcessToken(UserArgumentValues argValues)
        {
            try
            {
                IEnumerable<Connection> connections = this.netMgr.Table.Connections;

                HostID hostFilter = HostID.Default;
                if (argValues.GetValueForArgument(srcDevice, out string? srcInfo))
                {
                    // An unresolvable source aborts with a message, unlike the destination below.
                    // Empty text is not screened here, so it still goes to Resolve.
                    hostFilter = this.netMgr.Table.Resolve(srcInfo!, Address.FullyMasked).HostID;
                    if (hostFilter.Equals(HostID.Default))
                    {
                        Console.WriteLine(@"Could not resolve Host '" + srcInfo + @"'");
                        return;
                    }

                    connections = connections.Where(c => c.NetID.TerminatesAtHost(hostFilter));
                }

                // An empty or unresolvable destination is silently ignored. A destination equal to
                // the source adds no filter, because the source filter already covers it (A=5, B=5
                // gives one filter).
                if (argValues.GetValueForArgument(dstDevice, out string? dstInfo)
                    && dstInfo!.Length > 0)
                {
                    HostID dstHost = this.netMgr.Table.Resolve(dstInfo, Address.FullyMasked).HostID;
                    if (!dstHost.Equals(HostID.Default) && !dstHost.Equals(hostFilter))
                    {
                        // Combined with the source filter, this leaves only connections that
                        // terminate at both hosts.
                        connections = connections.Where(c => c.NetID.TerminatesAtHost(dstHost));
                    }
                }

                if (argValues.GetValueForArgument(classification, out string? classInfo))
                {
                    // This compares the enum's name with the user text using ordinal,
                    // case-sensitive string equality, so the text must match the name exactly.
                    connections = connections.Where(c => c.Classification.ToString().Equals(classInfo));
                }

                // Applied only when GetEnumValueForArgument reports success; CarriesSignalTypes
                // decides what counts as a match for the parsed flags.
                if (argValues.GetEnumValueForArgument<Signals>(signal, out Signals signals))
                {
                    connections = connections.Where(c => c.CarriesSignalTypes(signals));
                }

                if (argValues.GetEnumValueForArgument<RedundancyRank>(redundancy, out RedundancyRank rRank))
                {
                    connections = connections.Where(c => c.Redundancy.Equals(rRank));
                }

                // Verbose is a bare switch, so only its presence matters.
                bool verbosePrints = argValues.ArgumentIsPresent(verbose);

                this.printer.Print(
                    connections,
                    verbosePrints);
            }
            catch (Exception e)
            {
                Console.WriteLine($"Encountered an error printing static connections: {e.Message}");
            }
        }
    }

    /// <summary>
    /// Implements "DYN": lists dynamic ports from the registry, optionally restricted to one host.
    /// </summary>
    internal sealed class DynamicConnectionsCommand
    {
        private const string id = "Id";

        private readonly NetManager netMgr;
        private readonly DynamicPortsRegistry dynamicsReg;
        private readonly TerminalsPrinter termPrinter;

        internal DynamicConnectionsCommand(NetManager netMgr, DynamicPortsRegistry dynamicsReg, TerminalsPrinter termPrinter)
        {
            this.netMgr = netMgr;
            this.dynamicsReg = dynamicsReg;
            this.termPrinter = termPrinter;
        }

        public CmdBase DefModel
        {
            get
            {
                return new Cmd(
                    "DYN",
                    "Show dynamic connection ports registered against devices.",
                    this.ProcessToken,
                    new OptionalArgument(
                        id,
                        "ID of the device to filter by {0}",
                        ActivityToken.hostFormat));
            }
        }

        private void ProcessToken(UserArgumentValues argValues)
        {
            try
            {
                // AsEnumerable exposes the registry's collection as IEnumerable so that a Where
                // filter can be chained onto it.
                IEnumerable<Terminal> connections = this.dynamicsReg.AllRegisteredDynamicPorts.AsEnumerable();
                // An empty Id means no filter. An unresolvable Id prints a message and returns
                // without printing anything.
                if (argValues.GetValueForArgument(id, out string? info)
                    && info!.Length > 0)
                {
                    HostID host = this.netMgr.Table.Resolve(info, Address.FullyMasked).HostID;
                    if (host.Equals(HostID.Default))
                    {
                        Console.WriteLine($"Failed to resolve host {info}.");
                        return;
                    }

                    connections = connections.Where(p => p.HostID.Equals(host));
                }

                this.termPrinter.Print(connections);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error printing connections: " + e.Message);
            }
        }
    }
}
