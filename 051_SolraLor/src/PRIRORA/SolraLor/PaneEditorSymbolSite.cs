/*
 * Registers the AddLabelAssociation command, which links an address to a label id within one
 * labelling system through the shared LabellingManager. Arguments are checked in the order system,
 * address, label id, and each failure prints a message and returns early. Only when everything
 * parses is a LabelAssociation built and handed to TryRegisterLabelAssociation. A false result
 * from that call is reported as a registration failure.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
{
    internal sealed class PaneEditorSymbolSite
    {
        const string LabellingSystem = "LabellingSystem";
        const string LabelId = "LabelId";
        const string Address = "Address";

        CmdBase _cmd;
        public CmdBase Cmd { get => _cmd; private set => _cmd = value; }
        readonly LabellingManager _manager = LabellingManager.Instance;

        internal PaneEditorSymbolSite()
        {
            Cmd = new Cmd("AddLabelAssociation", "Add label association to specified labelling system.", AddLabelAssociationCommand,
                new MandatoryArgument(LabellingSystem, "The labelling system to add label to"),
                new MandatoryArgument(Address, "The associated SolraLor Address"),
                new MandatoryArgument(LabelId, "The label id")
            );
        }
        private void AddLabelAssociationCommand(UserArgumentValues arguments)
        {
            try
            {
                if(!arguments.GetEnumValueForArgument(LabellingSystem, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                if(labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId} is not a valid LabelsDatabaseSystem.");
                    return;
                }
                if(!arguments.GetValueForArgument(Address, out string addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }
                // Written as SolraLor.Address because the constant field Address hides the type
                // name within this class.
                if(!SolraLor.Address.TryParse(addressString, out SolraLor.Address address))
                {
                    Console.WriteLine($"Unable to resolve '{addressString}' as address.");
                    return;
                }
                // Here the address is checked before the label id, the reverse of
                // UpdateLabelAssociationCommand. So a bad address is reported first even when the
                // id is also invalid.
                if(!arguments.GetUshortValueForArgument(LabelId, out ushort labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }
                // The association pairs the parsed address with the id, while the messages below
                // echo the raw address text rather than the parsed value.
                if(!_manager.TryRegisterLabelAssociation(labellingSystemId, new LabelAssociation(address, labelId)))
                {
                    Console.WriteLine($"Failed to Register Label Association with '{addressString}' as address.");
                    return;
                }
                Console.WriteLine($"Called {nameof(AddLabelAssociationCommand)} with {labellingSystemId.ToString()}, {labelId.ToString()}, {addressString}");
            }
            catch(Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }


        }

    }
}
