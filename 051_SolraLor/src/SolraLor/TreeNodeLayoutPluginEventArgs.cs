/*
 * Builds the RemoveLabelAssociation command, which deletes the association for an address from one
 * labelling system of the shared labelling manager. The constructor binds Execute and two
 * mandatory arguments into the Cmd property. Execute validates the system and parses the address,
 * then asks the manager to deregister it, and it prints either a failure message or a
 * confirmation.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class TreeNodeLayoutPluginEventArgs
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string AddressArgument = "Address";

        /// <summary>
        /// The same singleton the add and update commands change, so removals here affect what they
        /// see.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private CmdBase cmd;

        internal TreeNodeLayoutPluginEventArgs()
        {
            Cmd = new Cmd
            (
                "RemoveLabelAssociation", "Remove label association from specified labelling system.",
                Execute,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to remove label association from."),
                new MandatoryArgument(AddressArgument, "The address of the label association to remove.")
            );
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }
        
        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                if (!arguments.GetEnumValueForArgument(
                    LabellingSystemArgument, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unlike the sibling commands, this message names the problem without echoing the
                // parsed value.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine("LabellingSystemId is Unknown.");
                    return;
                }
                
                if (!arguments.GetValueForArgument(AddressArgument, out var addressText))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The address is parsed strictly; names are not resolved here, so only address
                // text is accepted.
                if (!Address.TryParse(addressText, out var address))
                {
                    Console.WriteLine("Unable to resolve '" + addressText + "' as address.");
                    return;
                }

                // A false result means nothing was removed, and the run ends before the
                // confirmation.
                if (!labellingManager.TryDeregisterLabelAssociation(labellingSystemId, address))
                {
                    Console.WriteLine("Unable to remove address " + address.ToString() 
                                             + " from labelling system: " + labellingSystemId.ToString() + ", likely doesn't exist.");
                    return;
                }

                // Only reached after a successful deregistration.
                Console.WriteLine("Called RemoveLabelAssociationCommand to remove address "
                                         + address.ToString() + " from labelling system: " + labellingSystemId.ToString());
            }
            catch (Exception e)
            {
                // Exceptions are turned into a console message instead of leaving Execute.
                Console.WriteLine(
                    "Encountered an error showing all labels received: " + e.Message);
            }
        }
    }
}
