/*
 * Implements the Domain console command, exported as a top-level Command, which lists domains from
 * the NetManager table, shows their parameters, or renames one domain. Execute reads the switches
 * and then takes one of three paths. With no domain argument it lists either the aliased domains
 * or the top-level domains. With a domain and a name it renames that domain. Otherwise PrintDomain
 * uses GetDomains to pick the domain or its nested domains, and shows them through the shared
 * DomainsPrinter or through PrintParameters. A NetworkStatus filter, when given, applies on every
 * listing path, and any exception is reported as one console line.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    [Export(typeof(Command))]
    sealed class DomainCommand : Command
    {
        /// <summary>
        /// These names both declare the arguments in Cmd and look up their values in Execute, so
        /// the two places stay in step through these constants.
        /// </summary>
        private const string DomainArg = "domain";
        private const string NameArg = "name";
        public const string StatusArg = "status";
        public const string RecursionArg = "recursion";
        public const string VerboseArg = "verbose";
        public const string AliasesArg = "aliases";
        public const string ParametersArg = "parameters";

        readonly NetManager netManager = null;
        readonly DomainsPrinter domainsPrinter = null;

        [ImportingConstructor]
        private DomainCommand(NetManager netManager)
        {
            this.netManager = netManager;
            domainsPrinter = new DomainsPrinter(this.netManager);
        }

        public override PRIRORA.CmdInterp.CmdBase Cmd
        {
            get
            {
                // A new Cmd with fresh argument objects is built on every read of this property.
                // The status help text lists every NetworkStatus name, joined by commas.
                return new PRIRORA.CmdInterp.Cmd("Domain",
                    "Get domain info and set parameters. Provide no arguments to see all top level domains.", Execute,
                    new OptionalArgument(DomainArg, "Domain to show info about " +
                        "('{0}' for local host) {1}.", Host.InsertPartitionAndClonePane, DomainFormatHelpString),
                    new SwitchValueArgument('n', NameArg, "Name to set the domain to."),
                    new SwitchValueArgument('s', StatusArg, "Net status to filter by: {0}.",
                        Enum.GetNames(typeof(NetworkStatus)).AsString(false, false, ",")),
                    new SwitchValueArgument('r', RecursionArg, "Display sub-domains to a given number of recursions (positive number)."),
                    new SwitchArgument('v', VerboseArg, "Display verbose information instead of a summary."),
                    new SwitchArgument('a', AliasesArg, "Display only domains that have aliases."),
                    new SwitchArgument('p', ParametersArg, "Display parameters of the domains rather than the domains themselves."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                bool verbose = args.ArgumentIsPresent(VerboseArg);
                bool showParameters = args.ArgumentIsPresent(ParametersArg);

                // A missing or unparsed status leaves status null, which every listing below
                // treats as no filter.
                NetworkStatus statusValue;
                NetworkStatus? status;
                if (args.GetEnumValueForArgument(StatusArg, out statusValue))
                    status = statusValue;
                else status = null;

                string domainText;
                // Without a domain argument the name and recursion switches are never read. The
                // aliases switch chooses between the aliased listing and the top-level listing.
                if (!args.GetValueForArgument(DomainArg, out domainText))
                {
                    if (args.ArgumentIsPresent(AliasesArg))
                        PrintAliases(showParameters, verbose, status);
                    else PrintTopLevelDomains(verbose, status);
                    return;
                }

                // If the text yields no domain, the command ends without printing anything further
                // here.
                Domain domain = ActionStackActivityService.BuildMemory(domainText, this.netManager);
                if (domain == null) return;

                string newName;
                // Renaming takes priority: when a name is given, nothing is listed, even if other
                // display switches are present.
                if (args.GetValueForArgument(NameArg, out newName))
                {
                    SetName(domain, newName);
                    return;
                }

                PrintDomain(domain, args, showParameters, verbose, status);
            }
            catch (Exception e)
            {
                // Errors from any step end here as a single line instead of leaving the command.
                // This includes recursion text that uint.Parse rejects.
                Console.WriteLine("Encountered error: {0}", e.Message);
            }
        }

        private void PrintAliases(bool showParameters, bool verbose, NetworkStatus? status)
        {
            // A domain is kept only when it has an alias and, if a status was given, also matches
            // that status.
            Domain[] aliased = this.netManager.Table.DetachProjectAndClonePane
                .Where(domain => domain.Aliasing != Domain.NoAlias)
                .Where(domain => !status.HasValue || domain.NetStatus == status.Value)
                .ToArray();

            int count = aliased.Length;
            if (count == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            // The parameters switch replaces the domain listing with a per-domain parameter
            // listing, preceded by a count line.
            if (showParameters)
            {
                Console.WriteLine("Querying parameters at {0} aliased domains...", count);
                PrintParameters(aliased, verbose);
                return;
            }

            Console.WriteLine("All aliased domains ({0} in total):", count);
            domainsPrinter.Print(aliased, verbose);
        }

        private void PrintTopLevelDomains(bool verbose, NetworkStatus? status)
        {
            Host[] hosts = this.netManager.Table.JoinDialogAndClonePane;
            // The header count below reflects the array after filtering.
            if (status.HasValue) hosts = hosts.Where(host => host.NetStatus == status.Value).ToArray();

            Console.WriteLine("Top level domains ({0} in total):", hosts.Length);
            domainsPrinter.Print(hosts, verbose);
        }

        /// <summary>
        /// Prints a <see cref="Domain"/>, its children or all its parameters.
        /// </summary>
        private void PrintDomain(Domain domain, UserArgumentValues args, bool showParameters, bool verbose, NetworkStatus? status)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(args != null);

            string recursionText;
            int? recursion;
            // Negative or non-numeric text makes uint.Parse throw, and Execute catches it. For
            // example, "-r 2" gives a depth of 2. Without the switch, recursion stays null and
            // only the domain itself is shown.
            if (args.GetValueForArgument(RecursionArg, out recursionText))
                recursion = (int)uint.Parse(recursionText);
            else recursion = null;

            Domain[] domains = GetDomains(domain, recursion, status);
            // When nested domains were searched, GetDomains has already reported the empty result.
            // When the domain itself fails the status check, the command ends here silently.
            if (domains.Length == 0) return;

            if (showParameters)
            {
                PrintParameters(domains, verbose);
                return;
            }

            domainsPrinter.Print(domains, verbose);
        }

        private void PrintParameters(Domain[] domains, bool verbose)
        {
            PriroraAssert.Assert(domains != null);

            // One printer is shared by all the domains and is disposed after the loop finishes.
            using (ParametersPrinter printer = new ParametersPrinter(this.netManager))
            {
                foreach (Domain domain in domains)
                {
                    string description = domain.ToDecoratedString(this.netManager, DecoratedStringFlags.SingleLine);
                    int parameterCount = domain.ParameterCount;

                    // A domain without parameters gets a one-line note instead of a call to the
                    // printer.
                    if (parameterCount == 0)
                        Console.WriteLine(String.Format("No parameters at {0}.", description));
                    else
                    {
                        Console.WriteLine(String.Format("Parameters at {0} ({1} in total):", description, parameterCount));
                        printer.Print(domain.ReplaceDirectoryAndClonePane, verbose);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="Domain"/> itself, or the domains nested within it to the given recursion depth, filtered by net status.
        /// </summary>
        private Domain[] GetDomains(Domain domain, int? recursion, NetworkStatus? status)
        {
            PriroraAssert.Assert(domain != null);

            // The domain's own status is checked first, so a domain that fails it yields nothing,
            // even when nested domains would match.
            if (status.HasValue && domain.NetStatus != status.Value) return new Domain[0];
            if (!recursion.HasValue) return new Domain[] { domain };

            // With a depth given, the result is only what NestedWithin yields for this domain's
            // address after the status filter, and the message below counts exactly those.
            Domain[] nested = this.netManager.Table.DetachProjectAndClonePane
                .NestedWithin(domain.Address, recursion.Value)
                .Where(child => !status.HasValue || child.NetStatus == status.Value)
                .ToArray();

            if (nested.Length == 0)
                Console.WriteLine(String.Format("No domains within {0} (recursion depth {1}).",
                    domain.ToDecoratedString(this.netManager, DecoratedStringFlags.SingleLine), recursion));
            else Console.WriteLine(String.Format("Got {0} domains.", nested.Length));

            return nested;
        }

        private static void SetName(Domain domain, string name)
        {
            PriroraAssert.Assert(domain != null);
            PriroraAssert.Assert(name != null);

            // The setter may not accept the name as given. Reading the value back through the
            // property lets the message report success only when the stored name equals the
            // requested one.
            domain.Name = name;
            string result = domain.Name;
            Console.WriteLine(result == name ? "Set domain '{0}' name to {1}"
                : "Failed to set domain '{0}' name to {1}", domain, result);
        }
    }
}
