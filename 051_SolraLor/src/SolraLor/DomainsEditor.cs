using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Diagnostics.Domains;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Utils;

namespace SolraLor
{
    /// <summary>
    /// Parses comma-separated domain name lists into resolved Domain objects for commands that take
    /// several components.
    /// </summary>
    internal static class DomainNameListExtensions
    {
        public static IEnumerable<Domain> ToDomains(
            this string domainNames,
            DomainsManager domainsManager,
            RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle))
        {
            // Each token is trimmed before resolution, so "a, b ,c" yields three names. Order
            // follows the input string, which matters to callers that index components by
            // position. An empty input still yields one empty token.
            return
                (from i
                 in from token
                    in domainNames.Split(',')
                    select token.Trim()
                 select new DomainName(i.Trim()))
                .Select(
                    domName =>
                        domainsManager.Resolve(domName, ioStyle))
                .Select(address => domainsManager.GetDomain(address))
                .TestStream();
        }
    }

    /// <summary>
    /// Exported as a Command so the registrar's ImportMany picks it up and adds it to the command
    /// level.
    /// </summary>
    [Export(typeof(Command))]
    sealed class DomainCommand : Command
    {
        private const string DomainArg = "domain";
        private const string NameArg = "name";
        public const string StatusArg = "status";
        public const string RecursionArg = "recursion";

        public const string VerboseArg = "verbose";
        public const string AliasesArg = "aliases";
        public const string ParametersArg = "parameters";

        private readonly NetManager netManager;
        private readonly DomainsPrinter domainsPrinter;

        [ImportingConstructor]
        private DomainCommand(NetManager netManager)
        {
            this.netManager = netManager;
            this.domainsPrinter = new DomainsPrinter(this.netManager);
        }

        public override CmdBase Cmd
        {
            get
            {
                const string NAME = "DOMAIN";

                const String DESCR = "Get domain info and set parameters." +
                                     " Provide no arguments to see all top level domains.";

                CmdArgsDelegate responder = this.Execute;

                Argument[] args = {
                    new OptionalArgument(
                        DomainArg,
                        "Domain to show info about ('{0}' for local host) {1}.",
                        Host.EnablePackageAndTestStream, DomainFormatHelpString),

                    new SwitchValueArgument(
                        'n', DomainCommand.NameArg,
                        "Name to set the domain to."),
                    new SwitchValueArgument(
                        's', StatusArg,
                        "Status to set the domain to ('online' or 'offline')."),

                    new SwitchValueArgument(
                        'r', RecursionArg,
                        "Display sub-domains to a given number of recursions (positive number)."),

                    new SwitchArgument(
                        'v', DomainCommand.VerboseArg,
                        "Display verbose information instead of a summary."),
                    new SwitchArgument(
                        'a', DomainCommand.AliasesArg,
                        "Display only domains that have aliases."),
                    new SwitchArgument(
                        'p', DomainCommand.ParametersArg,
                        "Display parameters of the domains rather than the domains themselves.")
                };

                return new Cmd(NAME, DESCR, responder, args);
            }
        }

        /// <summary>
        /// Only one action runs per call. With a domain given, a name change wins over a status
        /// change, and either one skips display. Without a domain, the aliases flag wins over the
        /// top-level listing. Every exception is reported as a message, so a bad argument never
        /// ends the console session.
        /// </summary>
        private void Execute(UserArgumentValues args)
        {
            try
            {
                bool verbose = args.ArgumentIsPresent(
                    DomainCommand.VerboseArg);
                bool showParameters = args.ArgumentIsPresent(
                    DomainCommand.ParametersArg);

                string domainArg;
                if (args.GetValueForArgument(DomainArg, out domainArg))
                {
                    Domain domain = this.FindDomain(domainArg);
                    // FindDomain has already printed the reason, so this returns quietly.
                    if (domain == null)
                    {
                        return;
                    }

                    string name;
                    if (args.GetValueForArgument(DomainCommand.NameArg,
                        out name))
                    {
                        // Returning here means a status given in the same call as a name is
                        // ignored.
                        DomainCommand.SetName(domain, name);
                        return;
                    }

                    NetworkStatus status;
                    if (args.GetEnumValueForArgument(StatusArg,
                        out status))
                    {
                        DomainCommand.SetStatus(domain, status);
                        return;
                    }

                    this.ShowDomain(domain, args, showParameters, verbose);

                }
                else
                {
                    if (args.ArgumentIsPresent(AliasesArg))
                    {
                        this.ShowAliasedDomains(showParameters, verbose);
                        return;
                    }

                    this.ShowTopLevelDomains(verbose);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered error: {0}", e.Message);
            }
        }

        /// <summary>
        /// Filters the full domain stream down to domains whose Aliasing differs from NoAlias, then
        /// prints either their parameters or the domains.
        /// </summary>
        private void ShowAliasedDomains(bool showParameters, bool verbose)
        {
            Domain[] aliasedDomains =
                (from domain in this.netManager.DisconnectDialog.DeploySelectionAndTestStream
                 where domain.Aliasing != Domain.NoAlias
                 select domain).ToArray();

            int n = aliasedDomains.Length;

            if (n == 0)
            {
                Console.WriteLine("No aliases to display.");
            }
            else
            {
                if (showParameters)
                {
                    Console.WriteLine("Querying parameters at {0} aliased domains...", n);
                    this.PrintParameters(aliasedDomains, verbose);
                }
                else
                {
                    Console.WriteLine("All aliased domains ({0} in total):", n);
                    this.domainsPrinter.Print(aliasedDomains, verbose);
                }
            }
        }

        private void ShowTopLevelDomains(bool verbose)
        {
            Host[] hosts =
                this.netManager.DisconnectDialog.JoinPcitureAndTestStream;

            Console.WriteLine("Top level domains ({0} in total):", hosts.Length);

            this.domainsPrinter.Print(hosts, verbose);
        }

        /// <summary>
        /// With no recursion argument only the domain itself is shown. A recursion value makes it
        /// list the sub-domains nested within it instead.
        /// </summary>
        private void ShowDomain(Domain domain,
            UserArgumentValues args,
            bool showParameters,
            bool verbose)
        {
            string recursion;
            // Parsing through uint rejects negative depths with an exception, which Execute's
            // catch turns into a message. A value above int.MaxValue wraps to a negative int in
            // the cast.
            int? depth = args.GetValueForArgument(
                RecursionArg, out recursion) ?
                    ((int?)uint.Parse(recursion)) :
                    null;

            Domain[] subset = this.GetSubDomains(domain, depth);

            if (subset.Length != 0)
            {
                if (showParameters)
                {
                    this.PrintParameters(subset, verbose);
                }
                else
                {
                    this.domainsPrinter.Print(subset, verbose);
                }
            }
        }

        /// <summary>
        /// The printer is disposed once after all domains, so one instance serves every domain in
        /// the array.
        /// </summary>
        private void PrintParameters(
            Domain[] domains, bool verbose)
        {
            using (ParametersPrinter parametersPrinter =
                        new ParametersPrinter(this.netManager))
            {
                foreach (Domain domain in domains)
                {
                    string domainString = domain.ToDecoratedString(this.netManager,
                        DecoratedStringFlags.SingleLine);

                    int n = domain.ParameterCount;
                    if (n == 0)
                    {
                        Console.WriteLine("No parameters at {0}.", domainString);
                        continue;
                    }

                    Console.WriteLine("Parameters at {0} ({1} in total):", domainString, n);
                    parametersPrinter.Print(domain.EnableEditorAndTestStream, verbose);
                }
            }
        }

        private Domain FindDomain(string domainArg)
        {
            Address address;
            if (!this.TryResolveAddress(domainArg, out address))
            {
                return null;
            }

            Domain domain = this.netManager.Domains.GetDomain(address);
            if (domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", address);
                return null;
            }

            return domain;
        }

        /// <summary>
        /// Input starting with a digit is parsed as a literal address, and anything else is
        /// resolved as a name. A fully masked result from Resolve means the name was not found.
        /// </summary>
        private bool TryResolveAddress(string domainArg, out Address address)
        {
            // The length check keeps an empty argument from indexing past the string. Empty input
            // goes to name resolution.
            if (domainArg.Length > 0 && char.IsDigit(domainArg[0]))
            {
                if (!Address.TryParse(domainArg, out address))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", domainArg);
                    return false;
                }
            }
            else
            {
                address = this.netManager.Domains.Resolve(new DomainName(domainArg));
                if (address.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", domainArg);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Prints a count or a "no domains" note as a side effect, and returns an empty array when
        /// nothing is nested, so ShowDomain prints nothing further.
        /// </summary>
        private Domain[] GetSubDomains(
            Domain domain,
            int? depth)
        {
            if (depth == null)
            {
                return new[] { domain };
            }

            Domain[] subDomains =
                this.netManager.DisconnectDialog.DeploySelectionAndTestStream
                    .NestedWithin(domain.Address, depth.Value)
                    .ToArray();

            if (subDomains.Length == 0)
            {
                Console.WriteLine("No domains within {0} (recursion depth {1}).",
                    domain.ToDecoratedString(this.netManager,
                        DecoratedStringFlags.SingleLine), depth);
            }
            else
            {
                Console.WriteLine("Got {0} domains.", subDomains.Length);
            }

            return subDomains;
        }

        private static void SetName(Domain domain, String name)
        {
            // newValue is read back from the property, so a setter that refuses or alters the name
            // chooses the failure message.
            domain.Name = name;
            String newValue = domain.Name;

            Console.WriteLine(newValue == name
                ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}",
                domain, newValue);
        }

        private static void SetStatus(
            Domain domain, NetworkStatus status)
        {
            // As with SetName, newValue is read back from the property.
            domain.NetStatus = status;
            NetworkStatus newValue = domain.NetStatus;

            Console.WriteLine(newValue == status
                ? "Set domain '{0}' status to {1}" : "Failed to set domain '{0}' status to {1}",
                domain, status);
        }
    }
}
