/*
 * Provides an "UpdateLabelAssociation" console command that points an address at a new label id in
 * a chosen labelling system. The handler checks the system, then the new id, then the address.
 * Only when all three pass does it build a LabelAssociation from the parsed address and id and
 * pass it to TryUpdateLabelAssociation on the labelling manager. Any failed check prints a message
 * and returns before an update is requested.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;
using System;

namespace PRIRORA.SolraLor
{
    internal sealed class UpdateLabelAssociationCommand
    {
        private CmdBase cmd;
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private const string LabellingSystemArgName = "LabellingSystem";
        private const string AddressArgName = "Address";
        private const string NewLabelIdArgName = "NewLabelId";

        internal UpdateLabelAssociationCommand()
        {
            Cmd = new Cmd("UpdateLabelAssociation", "Update label association to specified labelling system.", UpdateLabelAssociation,
                new MandatoryArgument(LabellingSystemArgName, "The labelling system to change label in"),
                new MandatoryArgument(AddressArgName, "The associated SolraLor Address"),
                new MandatoryArgument(NewLabelIdArgName, "The new label id"));
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        private void UpdateLabelAssociation(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(LabellingSystemArgName, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unknown is a member of the enum that the parser can return, so it is rejected
                // explicitly.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The id is checked before the address, even though the address argument is
                // declared first, so a bad id is reported even when the address is also invalid.
                if (!args.GetUshortValueForArgument(NewLabelIdArgName, out ushort newLabelId))
                {
                    Console.WriteLine("NewLabelId value was not able to convert to ushort.");
                    return;
                }

                if (!args.GetValueForArgument(AddressArgName, out string addressText))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The address text must be accepted by Address.TryParse; domain names are not
                // resolved here.
                if (!SolraLor.Address.TryParse(addressText, out Address address))
                {
                    Console.WriteLine($"Unable to resolve '{addressText}' as address.");
                    return;
                }

                // A false result means the manager did not apply the update, so the command stops
                // without printing the confirmation line.
                if (!labellingManager.TryUpdateLabelAssociation(labellingSystemId, new LabelAssociation(address, newLabelId)))
                {
                    Console.WriteLine($"Failed to Update Label Association with '{addressText}' as address.");
                    return;
                }

                Console.WriteLine($"Called AddLabelAssociationCommand with " + labellingSystemId.ToString() + ", " + addressText + ", " + newLabelId.ToString());
                return;
            }
            catch (Exception ex)
            {
                // Any exception is reported by its message only, leaving the interpreter running.
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }
    }
}
