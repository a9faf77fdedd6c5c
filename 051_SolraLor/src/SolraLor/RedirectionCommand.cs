/*
 * Exported through MEF as a Command, this prints the domain redirection table: every original
 * domain address with the address it is redirected to, plus the names the NetManager's domain list
 * gives both. An optional address filter narrows the pairs, and the verbose switch is passed to
 * the tabulator, which is built once in the constructor and reused on each run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;

namespace SolraLor
{
   [Export(typeof(Command))]
   internal class RedirectionCommand : Command
   {
      private const string VerboseArgument = "Verbose";
      private const string AddressFilterArgument = "AddressFilter";

      private readonly NetManager netManager;
      private readonly Tabulator<KeyValuePair<Address, Address>> tabulator;

      internal RedirectionCommand()
      {
         netManager = NetManager.Instance;
         // The name columns use ?. so an address with no matching domain shows a null name instead
         // of calling ToString on null.
         tabulator = new Tabulator<KeyValuePair<Address, Address>>(
            new ColumnDefinition<KeyValuePair<Address, Address>>("Original Domain Address", pair => pair.Key),
            new ColumnDefinition<KeyValuePair<Address, Address>>("Original Domain Name",
               pair => netManager.Domains.Lookup(pair.Key)?.ToString()),
            new ColumnDefinition<KeyValuePair<Address, Address>>("Redirected Domain Address", pair => pair.Value),
            new ColumnDefinition<KeyValuePair<Address, Address>>("Redirected Domain Name",
               pair => netManager.Domains.Lookup(pair.Value)?.ToString())
         );
      }

      public override CmdBase Cmd
      {
         get
         {
            return new Cmd(
               "REDirection",
               "Prints domain addresses and the address to which they are redirected to.",
               // ReSharper disable once ConvertClosureToMethodGroup
               x => OnRedirection(x), 
               new OptionalArgument(AddressFilterArgument, "Only include addresses that equal or are nested by the provided address"),
               new SwitchArgument('v', VerboseArgument, "Print verbose information."));
         }
      }

      private void OnRedirection(UserArgumentValues arguments)
      {
         Address filter;
         // The redirector is cast to DomainRedirector to reach GetRedirections; each key is an
         // original address and each value is its redirect target.
         Dictionary<Address, Address> redirects = ((DomainRedirector)netManager.Domains.Redirector).GetRedirections();
         bool verbose = arguments.ArgumentIsPresent(VerboseArgument);

         string filterText;
         // When the filter argument is missing or its text does not parse as an Address, the else
         // branch prints every pair, so a mistyped filter still yields the full table.
         if (arguments.GetValueForArgument(AddressFilterArgument, out filterText) &&
             Address.TryParse(filterText, out filter))
         {
            Console.WriteLine("Printing all registered pairs which include addresses equalled or nested by {0}", filter);
            // A pair is kept if the filter equals or nests either side, so a redirect from outside
            // the filter into it still appears.
            Print(redirects.Where(pair => filter.EqualsOrNests(pair.Key) || filter.EqualsOrNests(pair.Value)).
               ToArray(), verbose);
         }
         else
         {
            Console.WriteLine("Printing all registered pairs:");
            Print(redirects, verbose);
         }
      }

      private void Print(IEnumerable<KeyValuePair<Address, Address>> filtered, bool verbose)
      {         
         Console.WriteLine(tabulator.Tabulate(filtered, verbose));
      }
   }
}
