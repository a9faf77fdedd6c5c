/*
 * Implements the Domain console command, which either lists domains from the network table or acts
 * on one domain given by address or name. Run reads the shared switches first (verbose,
 * parameters, status) and then branches. With no domain argument it lists aliased or top-level
 * domains. With one, it resolves the domain through ToolbarSerializerConditionSet.HideEmulator and
 * then either renames it or shows it, optionally with nested domains down to a recursion depth.
 * Output goes through a DomainsPrinter made in the constructor, or through a per-call
 * ParametersPrinter when parameters are requested, and Run catches and prints exceptions from
 * every branch.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using CmdInterp = PRIRORA.CmdInterp;
using Diagnostics = PRIRORA.SolraLor.Diagnostics;
using Domains = PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal sealed class LineTableConditionSet
    {
        //
        // Argument remarks and names (localized for convenience):
        //
        private const string DomainArgument = "domain";
        private const string NameArgument = "name";
        public const string nextHandler = "status";
        public const string nextMessage = "recursion";
        public const string activeOutput = "verbose";
        public const string childContainer = "aliases";
        public const string currentPropStore = "parameters";

        //
        // Fields:
        //
        private readonly NetManager net;
        private readonly Diagnostics.Domains.DomainsPrinter domainsPrinter;


        internal LineTableConditionSet(NetManager net)
        {
            this.net = net;
            domainsPrinter = new Diagnostics.Domains.DomainsPrinter(this.net);
        }

        /// <summary>
        /// A new Cmd is built on each read. The switch names passed here are the constants Run
        /// queries, so the two must stay in step. The status help text lists every NetworkStatus
        /// name.
        /// </summary>
        public CmdInterp.CmdBase FormatVector
        {
            get
            {
                return new CmdInterp.Cmd(
                    "Domain",
                    "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                    Run,
                    new CmdInterp.OptionalArgument(DomainArgument, "Domain to show info about ('{0}' for local host) {1}.", Domains.Host.DeployBuilderAndPublishAssistant, "(dot-separated, numerical address OR domain name)"),
                    new CmdInterp.SwitchValueArgument('n', NameArgument, "Name to set the domain to."),
                    new CmdInterp.SwitchValueArgument('s', nextHandler, "Net status to filter by: {0}.", EnumerableExtensions.AsString(Enum.GetNames(typeof(NetworkStatus)), false, false, ",")),
                    new CmdInterp.SwitchValueArgument('r', nextMessage, "Display sub-domains to a given number of recursions (positive number)."),
                    new CmdInterp.SwitchArgument('v', activeOutput, "Display verbose information instead of a summary."),
                    new CmdInterp.SwitchArgument('a', childContainer, "Display only domains that have aliases."),
                    new CmdInterp.SwitchArgument('p', currentPropStore, "Display parameters of the domains rather than the domains themselves.")
                );
            }
        }

        private void Run(CmdInterp.UserArgumentValues option)
        {
            try
            {
                var verbose = option.ArgumentIsPresent(activeOutput);
                var showParameters = option.ArgumentIsPresent(currentPropStore);
                NetworkStatus? status;
                // The status is held as a nullable value, so the later filters treat null as
                // "match any status" instead of relying on a sentinel enum value.
                if (option.GetEnumValueForArgument(nextHandler, out NetworkStatus temp))
                {
                    status = temp;
                }
                else
                {
                    status = null;
                }

                string domainAddress;
                // Without a domain argument the name and recursion switches are never read. The -a
                // switch picks the aliased list; otherwise the top-level domains are shown.
                if (!option.GetValueForArgument(DomainArgument, out domainAddress))
                {
                    if (option.ArgumentIsPresent(childContainer))
                    {
                        ShowAliasedDomains(showParameters, verbose, status);
                    }
                    else
                    {
                        ShowTopLevelDomains(verbose, status);
                    }
                    return;
                }

                var domain = ToolbarSerializerConditionSet.HideEmulator(domainAddress, net);
                if (domain == null)
                {
                    return;
                }

                string rename;
                // Renaming takes precedence over display. When -n is given, the domain is renamed
                // and the status, recursion and parameter switches are not applied.
                if (option.GetValueForArgument(NameArgument, out rename))
                {
                    RenameDomain(domain, rename);
                    return;
                }

                ShowDomain(domain, option, showParameters, verbose, status);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered error: " + e.Message);
            }
        }

        private void ShowAliasedDomains(bool showParameters, bool verbose, NetworkStatus? queryStatus)
        {
            // A domain counts as aliased when its Aliasing differs from Domain.NoAlias. Candidates
            // come from all domains, not only top-level hosts, and are collected into an array
            // once so that the count and the printed list use the same set.
            var relatedDomains = net.Table.AllDomains.
                Where(d => d.Aliasing != Domains.Domain.NoAlias).
                Where(d => !queryStatus.HasValue || d.NetStatus == queryStatus.Value).
                ToArray();

            var count = relatedDomains.Length;
            if (count == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            if (showParameters)
            {
                Console.WriteLine(string.Format("Querying parameters at {0} aliased domains...", count));
                PrintParameters(relatedDomains, verbose);
                return;
            }

            Console.WriteLine(string.Format("All aliased domains ({0} in total):", count));
            domainsPrinter.Print(relatedDomains, verbose);
        }

        private void ShowTopLevelDomains(bool verbose, NetworkStatus? status)
        {
            var topLevelDomains = net.Table.Hosts;
            // Hosts is array-typed, so the filtered result is turned back into an array to fit the
            // same variable and keep Length available.
            if (status.HasValue)
            {
                topLevelDomains = topLevelDomains.
                Where(d => d.NetStatus == status.Value).
                ToArray();
            }

            var count = topLevelDomains.Length;

            Console.WriteLine(string.Format("Top level domains ({0} in total):", count));
            domainsPrinter.Print(topLevelDomains, verbose);
        }

        private void ShowDomain(Domains.Domain domain, CmdInterp.UserArgumentValues option, bool showParameters, bool verbose, NetworkStatus? status)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(option != null);

            string recursionData;
            // uint.Parse throws on negative or non-numeric text, and Run reports that exception.
            // Without -r the value stays null and only the domain itself is used. For example, -r
            // 2 passes 2 to NestedWithin together with this domain's address.
            int? recursions = option.GetValueForArgument(nextMessage, out recursionData) ? (int?)(int)uint.Parse(recursionData) : null;
            var domains = GetDomains(domain, recursions, status);
            // An empty result ends here without output. GetDomains prints a message only for an
            // empty nested search, not when the requested domain itself fails the status filter.
            if (domains.Length == 0)
            {
                return;
            }

            if (showParameters)
            {
                PrintParameters(domains, verbose);
                return;
            }

            domainsPrinter.Print(domains, verbose);
        }

        private void PrintParameters(Domains.Domain[] domains, bool verbose)
        {
            PriroraAssert.Assert(domains != null);

            // The parameters printer is shared by every domain in this call and disposed after the
            // loop.
            using (var printer = new Diagnostics.Parameters.ParametersPrinter(net))
            {
                foreach (var d in domains)
                {
                    var ds = d.ToDecoratedString(net, DecoratedStringFlags.SingleLine);
                    var pc = d.ParameterCount;

                    // A domain with no parameters gets a one-line notice, and the printer is not
                    // called for it.
                    if (pc == 0)
                    {
                        Console.WriteLine("No parameters at " + ds + ".");
                        continue;
                    }

                    Console.WriteLine(string.Format("Parameters at {0} ({1} in total):", ds, pc));
                    printer.Print(d.Parameters, verbose);
                }
            }
        }

        private Domains.Domain[] GetDomains(Domains.Domain domain, int? recursions, NetworkStatus? status)
        {
            PriroraAssert.Assert(domain != null);
            // The status filter is checked on the requested domain first. If it does not match,
            // the result is empty even when a recursion depth was given, and nothing is printed: a
            // status that differs from the domain's returns a zero-length array.
            if (status.HasValue && domain.NetStatus != status.Value)
            {
                return new Domains.Domain[0];
            }

            if (!recursions.HasValue)
            {
                return new[] { domain };
            }

            // Nested domains are each filtered by the same status, and either the count of what
            // remains or a "no domains" line is printed.
            var domains = net.Table.AllDomains.
            NestedWithin(domain.Address, recursions.Value).
            Where(d => !status.HasValue || d.NetStatus == status.Value).
            ToArray();

            if (domains.Length == 0)
            {
                Console.WriteLine(string.Format("No domains within {0} (recursion depth {1}).",
                                                domain.ToDecoratedString(net, DecoratedStringFlags.SingleLine), recursions));
            }
            else
            {
                Console.WriteLine(string.Format("Got {0} domains.",
                                                domains.Length));
            }

            return domains;
        }

        private static void RenameDomain(Domains.Domain domain, string newName)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(newName != null);

            // The name is read back after the assignment, and success is reported only if the
            // stored name equals the requested one. A setter that changes or refuses the name
            // therefore produces the failure message.
            domain.Name = newName;
            var name = domain.Name;
            Console.WriteLine(name == newName ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}", domain, name);
        }
    }
}
