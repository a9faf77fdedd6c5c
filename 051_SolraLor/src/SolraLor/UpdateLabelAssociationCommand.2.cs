/*
 * Replaces the label associated with one address in a chosen labelling system. Execute checks its
 * three mandatory arguments in order: the system enum, the label ID as a ushort, then the address
 * text parsed with Address.TryParse. It prints a message and stops at the first check that fails.
 * Only after all three pass does it ask the shared LabellingManager to update the association.
 * Success is reported by echoing the system, address and label ID.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class UpdateLabelAssociationCommand
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string AddressArgument = "Address";
        private const string NewLabelIdArgument = "NewLabelId";

        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal UpdateLabelAssociationCommand()
        {
            Cmd = new Cmd(
                "UpdateLabelAssociation",
                "Update label association to specified labelling system.",
                Execute,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to change label in"),
                new MandatoryArgument(AddressArgument, "The associated SolraLor Address"),
                new MandatoryArgument(NewLabelIdArgument, "The new label id"));
        }

        private CmdBase cmd;

        public CmdBase Cmd
        {
            get { return cmd; }

            private set { cmd = value; }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                LabellingSystemId labellingSystemId;
                if (args.GetEnumValueForArgument(LabellingSystemArgument, out labellingSystemId) == false)
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unspecified parses as a valid enum value but is rejected as a target system.
                if (labellingSystemId == LabellingSystemId.Unspecified)
                {
                    Console.WriteLine(labellingSystemId.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                ushort LabelId;
                // The label ID is checked before the address, so a bad ID is reported even when
                // the address is also bad.
                if (args.GetUshortValueForArgument(NewLabelIdArgument, out LabelId) == false)
                {
                    Console.WriteLine("NewLabelId value was not able to convert to ushort.");
                    return;
                }

                string address;
                if (args.GetValueForArgument(AddressArgument, out address) == false)
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                Address Address;
                // Only numeric address text is accepted here. Unlike DomainLookup, names are not
                // resolved.
                if (Address.TryParse(address, out Address) == false)
                {
                    Console.WriteLine("Unable to resolve '" + address + "' as address.");
                    return;
                }

                // The association pairs the parsed Address with the new label ID. A false return
                // prints a failure message, and no success line is written.
                if ( labellingManager.TryUpdateLabelAssociation(labellingSystemId, new LabelAssociation(Address, LabelId)) == false)
                {
                    Console.WriteLine("Failed to Update Label Association with '" + address + "' as address.");
                    return;
                }

                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystemId.ToString() + ", " + address + ", " + LabelId.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }
    }
}
