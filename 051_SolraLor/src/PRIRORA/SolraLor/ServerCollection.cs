/*
 * Provides a "RemoveLabelAssociation" console command. It reads a labelling system and an address
 * text, validates them in that order, and parses the address with Address.TryParse. It then asks
 * the labelling manager to deregister the association for that address. Any failed check prints
 * the reason and returns before the manager is called.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;
using System;

namespace PRIRORA.SolraLor
{
    internal sealed class ServerCollection
    {
        private CmdBase cmd;
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private const string LabellingSystemArgName = "LabellingSystem";
        private const string AddressArgName = "Address";

        internal ServerCollection()
        {
            Cmd = new Cmd("RemoveLabelAssociation", "Remove label association from specified labelling system.", RemoveLabelAssociation,
                new MandatoryArgument(LabellingSystemArgName, "The labelling system to remove label association from."),
                new MandatoryArgument(AddressArgName, "The address of the label association to remove."));
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        private void RemoveLabelAssociation(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(LabellingSystemArgName, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unknown is a member of the enum that the parser can return, so it is rejected
                // before any lookup.
                if(labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine("LabellingSystemId is Unknown.");
                    return;
                }

                if (!args.GetValueForArgument(AddressArgName, out string addressText))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // Only text that Address.TryParse accepts is used; domain names are not resolved
                // here.
                if (!SolraLor.Address.TryParse(addressText, out Address address))
                {
                    Console.WriteLine($"Unable to resolve '{addressText}' as address.");
                    return;
                }

                // A false result means nothing was removed, so the command prints that and stops;
                // the confirmation line is reached only after a removal.
                if (!labellingManager.TryDeregisterLabelAssociation(labellingSystemId, address))
                {
                    Console.WriteLine("Unable to remove address " + address.ToString() + " from labelling system: " + labellingSystemId.ToString() + ", likely doesn't exist.");
                    return;
                }

                Console.WriteLine("Called RemoveLabelAssociationCommand to remove address " + address.ToString() + " from labelling system: " + labellingSystemId.ToString());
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
