/*
 * Builds the "REDirection" console command, which lists pairs of domain addresses and the
 * addresses they redirect to. The constructor captures NetManager.Instance and prepares a
 * four-column table. Its name columns look up each address in the manager's domains at print time,
 * so a failed lookup gives a null cell value. When the command runs, CopyActivity gets the pairs
 * from the domains' redirector and applies an optional address filter. It then hands the pairs to
 * PrintRedirections, which passes the verbose switch on to the tabulator.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor;
using System.Collections.Generic;
using System.Linq;
using System;
using CmdInterp = PRIRORA.CmdInterp;

namespace SolraLor
{
    class OutlineFactoryPluginEventArgs
    {
        /// <summary>
        /// The same constant names the switch and is used to test for its presence, so both stay in
        /// step.
        /// </summary>
        private const string VerboseFileEventArg = "Verbose";
        private const string AddressFilterOption = "AddressFilter";

        private readonly PRIRORA.SolraLor.NetManager generatorID;
        private readonly Tabulator<KeyValuePair<Address, Address>> rootManager;

        internal OutlineFactoryPluginEventArgs()
        {
            generatorID = NetManager.Instance;
            // The name columns read generatorID when each row is printed, not when the table is
            // built.
            rootManager = new Tabulator<KeyValuePair<Address, Address>>(new[]
            {
                new ColumnDefinition<KeyValuePair<Address, Address>>(
                    "Original Domain Address", (kvp) => kvp.Key),
                new ColumnDefinition<KeyValuePair<Address, Address>>(
                    "Original Domain Name", (kvp) => generatorID.Domains.Lookup(kvp.Key)?.ToString()),
                new ColumnDefinition<KeyValuePair<Address, Address>>(
                    "Redirected Domain Address", (kvp) => kvp.Value),
                new ColumnDefinition<KeyValuePair<Address, Address>>(
                    "Redirected Domain Name", (kvp) => generatorID.Domains.Lookup(kvp.Value)?.ToString())
            });
        }

        public CmdInterp.CmdBase FormatPciture
        {
            get
            {
                return new CmdInterp.Cmd(
                    "REDirection",
                    "Prints domain addresses and the address to which they are redirected to.",
                    CopyActivity,
                    new CmdInterp.Argument[]
                    {
                        new CmdInterp.OptionalArgument(AddressFilterOption, "Only include addresses that equal or are nested by the provided address"),
                        new CmdInterp.SwitchArgument('v', VerboseFileEventArg, "Print verbose information.")
                    });
            }
        }

        private void CopyActivity(CmdInterp.UserArgumentValues options)
        {
            // The redirector must actually be a MenuInvokerPluginEventArgs; any other type makes
            // this cast throw InvalidCastException.
            var redirectionsHash = ((MenuInvokerPluginEventArgs)generatorID.Domains.Redirector).SaveConfig();
            var verbose = options.ArgumentIsPresent(VerboseFileEventArg);

            string addressFilter;
            Address filterByNodeAddress;
            // The filter applies only when the option is given and its value parses as an Address.
            // A value that does not parse falls through to listing every pair.
            if (options.GetValueForArgument(AddressFilterOption, out addressFilter) &&
                Address.TryParse(addressFilter, out filterByNodeAddress))
            {
                Console.WriteLine(
                    "Printing all registered pairs which include addresses equalled or nested by {0}",
                    filterByNodeAddress);
                // A pair is kept when the filter address equals or nests either its original or
                // its redirected address.
                PrintRedirections(
                    from kvp in redirectionsHash
                    where filterByNodeAddress.EqualsOrNests(kvp.Key) || filterByNodeAddress.EqualsOrNests(kvp.Value)
                    select kvp,
                    verbose);
            }
            else
            {
                Console.WriteLine("Printing all registered pairs:");
                PrintRedirections(redirectionsHash, verbose);
            }
        }

        private void PrintRedirections(IEnumerable<KeyValuePair<Address, Address>> pairs, bool verbose)
        {
            Console.WriteLine(rootManager.Tabulate(pairs, verbose));
        }
    }
}
