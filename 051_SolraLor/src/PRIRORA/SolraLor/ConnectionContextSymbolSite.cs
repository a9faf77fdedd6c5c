/*
 * Registers the RemoveLabelAssociation console command, which removes the association stored for
 * one address in one labelling system. The handler runs its checks in order: the system name
 * parses, the system is not Unknown, the address text is present, and the address text parses. The
 * first check that fails prints a message and returns without touching the manager. Only after all
 * checks pass is the shared LabellingManager asked to deregister, and a false result is reported
 * as the association likely not existing.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
{
    internal sealed class ConnectionContextSymbolSite
    {
        const string LabellingSystem = "LabellingSystem";
        const string Address = "Address";

        CmdBase _cmd;
        public CmdBase Cmd { get => _cmd; private set => _cmd = value; }
        readonly LabellingManager _manager = LabellingManager.Instance;

        internal ConnectionContextSymbolSite()
        {
            Cmd = new Cmd("RemoveLabelAssociation", "Remove label association from specified labelling system.", RemoveLabelAssociationCommand,
                new MandatoryArgument(LabellingSystem, "The labelling system to remove label association from."),
                new MandatoryArgument(Address, "The address of the label association to remove.")
            );
        }
        private void RemoveLabelAssociationCommand(UserArgumentValues arguments)
        {
            try
            {
                if(!arguments.GetEnumValueForArgument(LabellingSystem, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                // Unknown is a member of the enum, so it can pass the enum read and has to be
                // refused on its own.
                if(labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"LabellingSystemId is Unknown.");
                    return;
                }
                if(!arguments.GetValueForArgument(Address, out string addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }
                // The qualified name SolraLor.Address is needed because the constant field Address
                // in this class hides the type name.
                if(!SolraLor.Address.TryParse(addressString, out SolraLor.Address address))
                {
                    Console.WriteLine($"Unable to resolve '{addressString}' as address.");
                    return;
                }

                if(!_manager.TryDeregisterLabelAssociation(labellingSystemId, address))
                {
                    Console.WriteLine($"Unable to remove address {address.ToString()} from labelling system: {labellingSystemId.ToString()}, likely doesn't exist.");
                    return;
                }
                Console.WriteLine($"Called {nameof(RemoveLabelAssociationCommand)} to remove address {address.ToString()} from labelling system: {labellingSystemId.ToString()}");
            }
            catch(Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }


        }

    }
}
