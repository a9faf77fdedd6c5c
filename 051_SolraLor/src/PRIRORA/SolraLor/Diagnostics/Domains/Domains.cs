/*
 * Implements the DOMAIN console command. It either lists domains or acts on one domain resolved
 * from its form string. With no domain argument it prints the aliased domains (when -a is given)
 * or else the top-level domains. With a domain it renames it (-n), sets its status (-s), or prints
 * it, optionally widened to nested domains by -r, either as domains or as their parameters (-p).
 * The injected NetManager is the only source of domain data and is shared with the DomainsPrinter
 * built in the constructor.
 */
namespace PRIRORA.SolraLor.Diagnostics.Domains
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using CmdInterp;
    using Groups;
    using SolraLor.Domains;

    /// <summary>
    /// Exported as a Command so MEF composition can discover it; the NetManager arrives through the
    /// importing constructor below.
    /// </summary>
    [Export(typeof(Command))]
    internal sealed class Domains : Command
    {
        const string domainArgumentName = "domain";
        const string nameArgumentName = "name";
        public const string statusArgumentName = "status";
        public const string recursionArgumentName = "recursion";
        public const string verbosityArgumentName = "verbose";
        public const string aliasArgumentName = "aliases";
        public const string parameterArgumentName = "parameters";

        readonly NetManager all;
        readonly DomainsPrinter printer;

        [ImportingConstructor]
        Domains(NetManager all)
        {
            this.all = all;
            // The printer is given the same NetManager, so listings and edits work on one routing
            // state.
            printer = new DomainsPrinter(this.all);
        }

        public override CmdBase Cmd
        {
            get
            {
                // A new Cmd is built on each get; the domain argument's help text has {0} and {1}
                // placeholders, filled with the local-host descriptor and the shared domain format
                // help.
                return
                    new Cmd("DOMAIN",
                            "Get domain info and set parameters. Provide no arguments to see all top level domains.",
                            this.BuildFormString,
                            new OptionalArgument(domainArgumentName,
                                                 "Domain to show info about ('{0}' for local host) {1}.",
                                                 SolraLor.Domains.Host.LocalDescriptor,
                                                 DomainFormatHelpString),
                            new SwitchValueArgument('n', nameArgumentName, "Name to set the domain to."),
                            new SwitchValueArgument('s', statusArgumentName, "Status to set the domain to ('online' or 'offline')."),
                            new SwitchValueArgument('r', recursionArgumentName, "Display sub-domains to a given number of recursions (positive number)."),
                            new SwitchArgument('v', verbosityArgumentName, "Display verbose information instead of a summary."),
                            new SwitchArgument('a', aliasArgumentName, "Display only domains that have aliases."),
                            new SwitchArgument('p', parameterArgumentName, "Display parameters of the domains rather than the domains themselves."));
            }
        }

        /// <summary>
        /// Runs at most one action per call, checked in order: listing when no domain is given,
        /// then rename, then status, then display. Any exception is caught at the end and printed
        /// as one line, for example a non-numeric or negative -r value rejected by uint.Parse.
        /// </summary>
        void BuildFormString(UserArgumentValues argumentValues)
        {
            try
            {
                bool isVerbose = argumentValues.ArgumentIsPresent(verbosityArgumentName);
                bool queryParameters = argumentValues.ArgumentIsPresent(parameterArgumentName);

                string domainFormString;
                if (!argumentValues.GetValueForArgument(domainArgumentName, out domainFormString))
                {
                    // Without a domain, -n, -s and -r are ignored, and -p only has an effect
                    // together with -a, because DisplayAll takes just the verbosity flag.
                    if (argumentValues.ArgumentIsPresent(aliasArgumentName))
                        this.DisplayAliases(queryParameters, isVerbose);
                    else
                        this.DisplayAll(isVerbose);
                    return;
                }

                var domain = DomainTop.ResolveDomain(domainFormString, this.all);
                // An unresolved domain ends the command here without output from this method.
                if (domain == null) return;

                string nameToSet;
                // The name switch wins: with both -n and -s given, only the name is changed.
                if (argumentValues.GetValueForArgument(nameArgumentName, out nameToSet))
                {
                    this.Rename(domain, nameToSet);
                    return;
                }

                NetworkStatus status;
                if (argumentValues.GetEnumValueForArgument(statusArgumentName, out status))
                {
                    this.SetStatus(domain, status);
                    return;
                }

                // Reached only when neither -n nor -s was supplied, so display never follows an
                // edit in the same call.
                this.DisplayDomainInfo(domain, argumentValues, queryParameters, isVerbose);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered error: {0}", e.Message);
            }
        }

        void DisplayAliases(bool queryParameters, bool isVerbose)
        {
            // Filters the whole routing table, not just the top level, so nested aliased domains
            // are listed too; ToArray fixes the set so the printed count matches what is printed.
            var aliased = this.all.Routing.AllDomains.Where(d => d.Aliasing != Domain.NoAlias).ToArray();
            int count = aliased.Length;

            if (count == 0)
            {
                Console.WriteLine("No aliases to display.");
                return;
            }

            if (queryParameters)
            {
                Console.WriteLine("Querying parameters at {0} aliased domains...", count);
                this.PrintParameters(aliased, isVerbose);
            }
            else
            {
                Console.WriteLine("All aliased domains ({0} in total):", count);
                this.printer.Print(aliased, isVerbose);
            }
        }

        void DisplayAll(bool isVerbose)
        {
            Host[] toplevel = this.all.Routing.TopLevelDomains;
            Console.WriteLine("Top level domains ({0} in total):", toplevel.Length);
            this.printer.Print(toplevel, isVerbose);
        }

        void DisplayDomainInfo(Domain domain, UserArgumentValues argumentValues, bool queryParameters, bool isVerbose)
        {
            string depthString;
            // Parsing as uint makes text such as "-1" throw (caught in BuildFormString) before the
            // value is cast to int; with no -r the depth stays null, meaning only the domain
            // itself.
            int? depthValue =
                argumentValues.GetValueForArgument(recursionArgumentName, out depthString) ?
                    (int?)(int)uint.Parse(depthString) :
                    null;

            var toPrint = this.ResolveQueryStream(domain, depthValue);
            // An empty result has already been reported by ResolveQueryStream, so nothing more is
            // printed.
            if (toPrint.Length == 0) return;

            if (queryParameters) this.PrintParameters(toPrint, isVerbose);
            else this.printer.Print(toPrint, isVerbose);
        }

        /// <summary>
        /// One ParametersPrinter serves every domain and is disposed by the using block; a domain
        /// with zero parameters gets a "No parameters" line and is not passed to the printer.
        /// </summary>
        void PrintParameters(Domain[] domains, bool isVerbose)
        {
            using (var print = new Parameters.ParametersPrinter(this.all))
            {
                foreach (var d in domains)
                {
                    string domainName = d.ToDecoratedString(this.all, DecoratedStringFlags.SingleLine);

                    int count = d.ParameterCount;
                    if (count == 0)
                    {
                        Console.WriteLine("No parameters at {0}.", domainName);
                        continue;
                    }

                    Console.WriteLine("Parameters at {0} ({1} in total):", domainName, count);
                    print.Print(d.Parameters, isVerbose);
                }
            }
        }

        /// <summary>
        /// With no depth, returns just the given domain and prints nothing. With a depth, collects
        /// from all domains those nested within the given domain's address up to that depth, then
        /// prints either the count or an empty-result notice.
        /// </summary>
        Domain[] ResolveQueryStream(Domain domain, int? depth)
        {
            Domain[] result;

            if (!depth.HasValue)
            {
                result = new Domain[] { domain };
            }
            else
            {
                result = this.all.Routing.AllDomains.NestedWithin(domain.Address, depth.Value).ToArray();
                if (result.Length == 0)
                {
                    Console.WriteLine(
                        "No domains within {0} (recursion depth {1}).",
                        domain.ToDecoratedString(this.all, DecoratedStringFlags.SingleLine),
                        depth);
                }
                else
                {
                    Console.WriteLine("Got {0} domains.", result.Length);
                }
            }

            return result;
        }

        /// <summary>
        /// The Name setter's outcome is checked by reading the property back. A read-back that
        /// differs from the request, compared with string equality, prints the failure message. The
        /// domain itself is formatted with its own ToString.
        /// </summary>
        void Rename(Domain toSet, string requestedName)
        {
            toSet.Name = requestedName;
            string actualName = toSet.Name;
            Console.WriteLine(
                actualName == requestedName ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}",
                toSet,
                requestedName);
        }

        /// <summary>
        /// Same read-back check as Rename: the status is confirmed only if NetStatus returns the
        /// value just assigned.
        /// </summary>
        void SetStatus(Domain domain, NetworkStatus status)
        {
            domain.NetStatus = status;
            NetworkStatus result = domain.NetStatus;
            Console.WriteLine(
                result == status ? "Set domain '{0}' status to {1}" : "Failed to set domain '{0}' status to {1}",
                domain,
                status);
        }
    }
}
