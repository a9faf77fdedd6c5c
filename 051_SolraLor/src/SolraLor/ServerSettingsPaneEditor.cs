/*
 * Provides the AddLabelAssociation command, which registers an association between a SolraLor
 * address and a label id in one labelling system of the shared LabellingManager. Execute checks
 * the system, then parses the address, then the label id, stopping with a message at the first
 * failure, and calls TryRegisterLabelAssociation only when all pass. A false result from the
 * manager is reported and the success line is skipped.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ServerSettingsPaneEditor
    {
        internal ServerSettingsPaneEditor() {
            Cmd = new Cmd("AddLabelAssociation", "Add label association to specified labelling system.", Execute,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to add label to"),
                new MandatoryArgument(AddressArgument, "The associated SolraLor Address"),
                new MandatoryArgument(LabelIdArgument, "The label id"));
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        private void Execute( UserArgumentValues args ) {
            try {
                if (!args.GetEnumValueForArgument(LabellingSystemArgument, out LabellingSystemId labellingSystemId)) {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unknown parses as a valid enum member, so it needs its own check before it
                // reaches the manager.
                if (labellingSystemId == LabellingSystemId.Unknown) {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                if (!args.GetValueForArgument(AddressArgument, out string addressString)) {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The address is parsed before the label id is read, so when both are invalid only
                // the address error is shown.
                if (!Address.TryParse(addressString, out var address)) {
                    Console.WriteLine($"Unable to resolve '{addressString}' as address.");
                    return;
                }

                // A label id such as 300 passes; 70000 is above the ushort limit of 65535 and is
                // rejected.
                if (!args.GetUshortValueForArgument(LabelIdArgument, out var labelId)) {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                if (!labellingManager.TryRegisterLabelAssociation(labellingSystemId, new LabelAssociation(address, labelId))) {
                    Console.WriteLine($"Failed to Register Label Association with '{addressString}' as address.");
                    return;
                }


                // The confirmation prints the system, label id, then address text, in that order.
                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystemId.ToString() + ", " +
                                  labelId.ToString() + ", " + addressString);
            }
            catch ( Exception e ) {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }


        private const string LabellingSystemArgument = "LabellingSystem";

        private const string LabelIdArgument = "LabelId";

        private const string AddressArgument = "Address";

        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        private CmdBase cmd;
    }
}
