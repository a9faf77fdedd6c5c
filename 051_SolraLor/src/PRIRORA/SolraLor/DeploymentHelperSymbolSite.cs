/*
 * Registers the UpdateLabelAssociation command, which changes the label id attached to an address
 * in one labelling system. The handler checks the system and refuses Unknown, then reads the new
 * label id as a ushort, then reads the address text and parses it. Only after all of these pass
 * does it build a LabelAssociation from the address and id and pass it to the shared
 * LabellingManager's update. Each failed step prints a message and returns, so the manager is
 * called at most once and only with fully parsed values.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
{
    internal sealed class DeploymentHelperSymbolSite
    {
        const string LabellingSystem = "LabellingSystem";
        const string Address = "Address";
        const string NewLabelId = "NewLabelId";

        CmdBase _cmd;
        public CmdBase Cmd { get => _cmd; private set => _cmd = value; }
        readonly LabellingManager _manager = LabellingManager.Instance;

        internal DeploymentHelperSymbolSite()
        {
            Cmd = new Cmd("UpdateLabelAssociation", "Update label association to specified labelling system.", UpdateLabelAssociationCommand,
                new MandatoryArgument(LabellingSystem, "The labelling system to change label in"),
                new MandatoryArgument(Address, "The associated SolraLor Address"),
                new MandatoryArgument(NewLabelId, "The new label id")
            );
        }
        private void UpdateLabelAssociationCommand(UserArgumentValues arguments)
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
                // The label id is read before the address, so when both are bad only the label id
                // error is shown.
                if(!arguments.GetUshortValueForArgument(NewLabelId, out ushort labelId))
                {
                    Console.WriteLine($"{NewLabelId} value was not able to convert to ushort.");
                    return;
                }
                if(!arguments.GetValueForArgument(Address, out string addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }
                // SolraLor.Address is written out because the constant named Address hides the
                // type inside this class.
                if(!SolraLor.Address.TryParse(addressString, out SolraLor.Address address))
                {
                    Console.WriteLine($"Unable to resolve '{addressString}' as address.");
                    return;
                }
                // A false result from the manager is reported with the raw address text the user
                // typed, not the parsed address.
                if(!_manager.TryUpdateLabelAssociation(labellingSystemId, new LabelAssociation(address, labelId)))
                {
                    Console.WriteLine($"Failed to Update Label Association with '{addressString}' as address.");
                    return;
                }
                Console.WriteLine($"Called {nameof(UpdateLabelAssociationCommand)} with {labellingSystemId.ToString()}, {addressString}, {labelId.ToString()}");
            }
            catch(Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }


        }

    }
}
