/*
 * Implements the Domain console command, which either renames one domain or prints domains or
 * their parameters, depending on the parsed arguments. Execute reads the switches once and routes
 * to one path: rename, a single domain with optional sub-domains, all aliased domains, or all
 * top-level hosts. Each listing path builds a small filter object that holds an optional network
 * status and passes its Matches method to LINQ Where, so an absent status lets every domain
 * through. Output goes to the console through a DomainsPrinter built from the injected NetManager,
 * or through a ParametersPrinter created per call, and any exception is reduced to a one-line
 * message.
 */
namespace SolraLor
{
   using System;
   using System.ComponentModel.Composition;
   using System.Linq;
   using PRIRORA.CmdInterp;
   using PRIRORA.SolraLor;
   using PRIRORA.SolraLor.Diagnostics;
   using PRIRORA.SolraLor.Diagnostics.Domains;
   using PRIRORA.SolraLor.Diagnostics.Parameters;
   using PRIRORA.SolraLor.Domains;
   using PRIRORA.UtilsLib;

   /// <summary>
   /// Command protocol that prints info about domains.
   /// </summary>
   [Export(typeof(Command))]
   internal sealed class DomainCommand : Command
   {
      /// <summary>
      /// These names are the keys passed to the UserArgumentValues lookups in Execute and
      /// PrintDomain, so each must match the name given to its argument in Cmd.
      /// </summary>
      private const string DomainArgument = "domain";
      private const string NameArgument = "name";
      public const string StatusArgument = "status";
      public const string RecursionArgument = "recursion";
      public const string VerboseArgument = "verbose";
      public const string AliasesArgument = "aliases";
      public const string ParametersArgument = "parameters";

      private readonly NetManager netManager;
      /// <summary>
      /// Created once in the constructor from the same NetManager and reused for every print.
      /// </summary>
      private readonly DomainsPrinter domainsPrinter;

      [ImportingConstructor]
      private DomainCommand([Import] NetManager netManager)
      {
         this.netManager = netManager;
         this.domainsPrinter = new DomainsPrinter(this.netManager);
      }

      /// <summary>
      /// The command itself as seen by the command line interpreter.
      /// </summary>
      public override CmdBase Cmd
      {
         get
         {
            // A new Cmd is built on each read; the status help text lists every NetworkStatus name
            // joined by commas, so it follows the enum without edits here.
            return new Cmd("Domain", "Get domain info and set parameters. Provide no arguments to see all top level domains.", Execute,
               new OptionalArgument(DomainArgument, "Domain to show info about ('{0}' for local host) {1}.", Host.LocalHostName, DomainFormatHelpString),
               new SwitchValueArgument('n', NameArgument, "Name to set the domain to."),
               new SwitchValueArgument('s', StatusArgument, "Net status to filter by: {0}.", Enum.GetNames(typeof(NetworkStatus)).AsString(false, false, ",")),
               new SwitchValueArgument('r', RecursionArgument, "Display sub-domains to a given number of recursions (positive number)."),
               new SwitchArgument('v', VerboseArgument, "Display verbose information instead of a summary."),
               new SwitchArgument('a', AliasesArgument, "Display only domains that have aliases."),
               new SwitchArgument('p', ParametersArgument, "Display parameters of the domains rather than the domains themselves."));
         }
      }

      private void Execute(UserArgumentValues args)
      {
         try
         {
            bool verbose = args.ArgumentIsPresent(VerboseArgument);
            bool printParameters = args.ArgumentIsPresent(ParametersArgument);
            // Null means no status filter: the two domain filter classes below treat a missing
            // value as matching everything, and HostStatusFilter is applied only when a value is
            // set.
            NetworkStatus? statusFilter;
            {
               NetworkStatus status;
               if (args.GetEnumValueForArgument(StatusArgument, out status))
               {
                  statusFilter = status;
               }
               else
               {
                  statusFilter = null;
               }
            }

            string domainArgument;
            bool domainGiven = args.GetValueForArgument(DomainArgument, out domainArgument);
            if (domainGiven)
            {
               // A null result ends the command with no further output from this method.
               Domain domain = PRIRORA.SolraLor.DomainLookup.ResolveDomain(domainArgument, this.netManager);
               if (domain == null)
               {
                  return;
               }

               string name;
               // When a name is given, the domain is renamed and the display switches are ignored.
               if (args.GetValueForArgument(NameArgument, out name))
               {
                  SetDomainName(domain, name);
               }
               else
               {
                  PrintDomain(domain, args, printParameters, verbose, statusFilter);
               }
            }
            else
            {
               // Without a domain, the name and recursion switches have no effect, and the
               // top-level listing also ignores the parameters switch.
               if (args.ArgumentIsPresent(AliasesArgument))
               {
                  PrintAliasedDomains(printParameters, verbose, statusFilter);
               }
               else
               {
                  PrintTopLevelDomains(verbose, statusFilter);
               }
            }
         }
         catch (Exception ex)
         {
            // Catches failures from every path, including an unparsable recursion value, and
            // prints only the exception message.
            Console.WriteLine("Encountered error: {0}", ex.Message);
         }
      }

      private void PrintAliasedDomains(bool printParameters, bool verbose, NetworkStatus? status)
      {
         DomainStatusFilter filter = new DomainStatusFilter() { status = status, };
         // Both predicates run lazily inside ToArray; the array lets the count be checked and
         // reported before anything is printed.
         Domain[] domains = this.netManager.Table.AllDomains
            .Where(HasAlias)
            .Where(filter.Matches)
            .ToArray();
         int count = domains.Length;
         if (count == 0)
         {
            Console.WriteLine("No aliases to display.");
            return;
         }

         if (printParameters)
         {
            // Print domain parameters.
            Console.WriteLine("Querying parameters at {0} aliased domains...", count);
            PrintParameters(domains, verbose);
         }
         else
         {
            Console.WriteLine("All aliased domains ({0} in total):", count);
            domainsPrinter.Print(domains, verbose);
         }
      }

      private void PrintTopLevelDomains(bool verbose, NetworkStatus? status)
      {
         HostStatusFilter filter = new HostStatusFilter() { status = status, };
         Host[] hosts = this.netManager.Table.Hosts;
         // HostStatusFilter.Matches reads status.Value without checking it, so the filter is
         // applied only when a status was given.
         if (filter.status.HasValue)
         {
            hosts = hosts.Where(filter.Matches).ToArray();
         }

         Console.WriteLine("Top level domains ({0} in total):", hosts.Length);
         this.domainsPrinter.Print(hosts, verbose);
      }

      private void PrintDomain(Domain domain,
                            UserArgumentValues args,
                            bool printParameters,
                            bool verbose,
                            NetworkStatus? status)
      {
         PriroraAssert.Assert(domain != null);
         PriroraAssert.Assert(args != null);

         string recursionArgument;
         // UInt32.Parse throws on negative or non-numeric text, and Execute's catch reports it.
         // Without the switch, recursions stays null and only the domain itself is shown. For
         // example, "-r 2" gives 2, which becomes the depth passed to NestedWithin.
         int? recursions = args.GetValueForArgument(RecursionArgument, out recursionArgument) ? (int)UInt32.Parse(recursionArgument) : (int?)null;
         Domain[] domains = GetDomains(domain, recursions, status);
         // An empty array comes from GetDomains. That method has already printed a message if the
         // nested search found nothing, and prints nothing if the domain itself failed the status
         // filter.
         if (domains.Length == 0)
         {
            return;
         }

         if (printParameters)
         {
            PrintParameters(domains, verbose);
         }
         else
         {
            domainsPrinter.Print(domains, verbose);
         }
      }

      /// <summary>
      /// Prints parameters of domains.
      /// </summary>
      private void PrintParameters(Domain[] domains, bool verbose)
      {
         PriroraAssert.Assert(domains != null);

         // One printer serves the whole loop and is disposed after the last domain.
         using (ParametersPrinter printer = new ParametersPrinter(this.netManager))
         {
            foreach (Domain domain in domains)
            {
               string description = domain.ToDecoratedString(DecoratedStringFlags.SingleLine);
               int parameters = domain.ParameterCount;
               // A domain with zero parameters gets a one-line note instead of an empty listing.
               if (parameters == 0)
               {
                  Console.WriteLine(String.Format("No parameters at {0}.", description));
               }
               else
               {
                  Console.WriteLine(String.Format("Parameters at {0} ({1} in total):", description, parameters));
                  printer.Print(domain.Parameters, verbose);
               }
            }
         }
      }

      private Domain[] GetDomains(Domain domain, int? recursions, NetworkStatus? status)
      {
         NestedDomainStatusFilter filter = new NestedDomainStatusFilter() { status = status, };
         PriroraAssert.Assert(domain != null);
         // The domain itself is checked first. If it fails the status filter, nothing is returned
         // even when recursion was requested, so its sub-domains are never searched.
         if (filter.status.HasValue && domain.NetStatus != filter.status.Value)
         {
            return new Domain[] { };
         }

         // Without recursion the result is just the domain itself, which has already passed the
         // status check above.
         if (!recursions.HasValue)
         {
            return new[] { domain, };
         }

         // Searches every domain in the table for those nested under this domain's address within
         // the given depth, then applies the same status filter to each one.
         Domain[] domains = this.netManager.Table.AllDomains.NestedWithin(domain.Address, recursions.Value).Where(filter.Matches).ToArray();
         if (domains.Length == 0)
         {
            Console.WriteLine(String.Format("No domains within {0} (recursion depth {1}).", domain.ToDecoratedString(DecoratedStringFlags.SingleLine), recursions));
         }
         else
         {
            Console.WriteLine(String.Format("Got {0} domains.", domains.Length));
         }

         return domains;
      }

      private static void SetDomainName(Domain domain, string name)
      {
         PriroraAssert.Assert(domain != null);
         PriroraAssert.Assert(name != null);

         // The value read back from the Name property decides whether success or failure is
         // reported, as the setter can reject the name.
         domain.Name = name;
         string newName = domain.Name;
         Console.WriteLine(newName == name ? "Set domain '{0}' name to {1}" : "Failed to set domain '{0}' name to {1}", domain, newName);
      }

      private static bool HasAlias(Domain domain)
      {
         // A value other than Domain.NoAlias counts as aliased.
         return domain.Aliasing != Domain.NoAlias;
      }

      /// <summary>
      /// Holds an optional status for use as a Where predicate; a null status matches every domain.
      /// </summary>
      private sealed class DomainStatusFilter
      {
         public NetworkStatus? status;

         internal bool Matches(Domain domain)
         {
            return (!this.status.HasValue) || domain.NetStatus == this.status.Value;
         }
      }

      private sealed class HostStatusFilter
      {
         public NetworkStatus? status;

         internal bool Matches(Host host)
         {
            return host.NetStatus == this.status.Value;
         }
      }

      /// <summary>
      /// Same rule as DomainStatusFilter; used for the nested search in GetDomains.
      /// </summary>
      private sealed class NestedDomainStatusFilter
      {
         public NetworkStatus? status;

         internal bool Matches(Domain domain)
         {
            return (!this.status.HasValue) || domain.NetStatus == this.status.Value;
         }
      }
   }
}
