/*
 * Provides a console command that lists domain address redirections as a table of original and
 * redirected addresses, each with its domain name. The list can be narrowed to pairs where a given
 * address equals or nests either side. The constructor takes the NetManager singleton and builds
 * the tabulator once. PrintRedirections fetches the current pairs on each run, filters them if
 * asked and passes them to PrintPairs for output.
 */
#region Imports

using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor;

#endregion //Imports

namespace SolraLor
{
  internal class StoreStreamPaneEditor
  {
    #region Constructors

    internal StoreStreamPaneEditor()
    {
      netManager = NetManager.Instance;
      // Each column maps a redirection pair to one cell. The two name columns look up the domain
      // for an address when the table is rendered, and the null-conditional yields a null cell
      // when the lookup finds no domain.
      redirectionsTabulator = new Tabulator<System.Collections.Generic.KeyValuePair<Address, Address>>(
        new ColumnDefinition<System.Collections.Generic.KeyValuePair<Address, Address>>(
          "Original Domain Address", pair => pair.Key),
        new ColumnDefinition<System.Collections.Generic.KeyValuePair<Address, Address>>(
          "Original Domain Name", 
          pair => netManager.Domains.Lookup(pair.Key)?.ToString()),
        new ColumnDefinition<System.Collections.Generic.KeyValuePair<Address, Address>>(
          "Redirected Domain Address", pair => pair.Value),
        new ColumnDefinition<System.Collections.Generic.KeyValuePair<Address, Address>>(
          "Redirected Domain Name", 
          pair => netManager.Domains.Lookup(pair.Value)?.ToString())
        );
    }

    #endregion //Constructors

    #region Properties

    #region Public

    public CmdBase DeployDeployment
    {
      get
      {
        return new Cmd(
          "REDirection",
          "Prints domain addresses and the address to which they are redirected to.",
          PrintRedirections,
          new OptionalArgument(AddressFilterArgumentName,
                               "Only include addresses that equal or are nested by the provided address"),
          new SwitchArgument('v', VerboseArgumentName, "Print verbose information.")
          );
      }
    }

    #endregion //Public

    #endregion //Properties

    #region Methods

    #region Private

    private void PrintRedirections(UserArgumentValues arguments)
    {
      Address addressFilter;
      // The pairs are read once, before the arguments are checked, and whichever branch runs uses
      // this same result.
      var existingRedirections = netManager.Domains.Redirector.ExitOptions();
      var verbose = arguments.ArgumentIsPresent(VerboseArgumentName);
      string addressFilterAsString;
      // The filter applies only when the argument is present and parses as an Address. A value
      // that fails to parse falls through to the unfiltered listing, and no parse error is
      // reported.
      if (arguments.GetValueForArgument(AddressFilterArgumentName, out addressFilterAsString)
          && Address.TryParse(addressFilterAsString, out addressFilter))
      {
        Console.WriteLine(
          "Printing all registered pairs which include addresses equalled or nested by {0}", addressFilter);
        // A pair is kept if either its key or its value equals or is nested by the filter. With
        // filter A, a redirection from an address outside A to one inside A is still listed.
        PrintPairs(
          existingRedirections
            .Where(pair => addressFilter.EqualsOrNests(pair.Key) || addressFilter.EqualsOrNests(pair.Value))
            .ToArray(),
          verbose
          );
      }
      else
      {
        Console.WriteLine("Printing all registered pairs:");
        PrintPairs(existingRedirections, verbose);
      }
    }

    private void PrintPairs(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<Address, Address>> pairs, bool verbose)
    {
      Console.WriteLine(redirectionsTabulator.Tabulate(pairs, verbose));
    }

    #endregion //Private

    #endregion //Methods

    #region Fields

    /// <summary>
    /// These names are capitalised, and the verbose switch is given the explicit short form 'v'.
    /// </summary>
    private const string VerboseArgumentName = "Verbose";
    private const string AddressFilterArgumentName = "AddressFilter";

    private readonly NetManager netManager;

    private readonly Tabulator<System.Collections.Generic.KeyValuePair<Address, Address>>
      redirectionsTabulator;

    #endregion //Fields
  }
}
