/*
 * Provides the UpdateLabelAssociation command, which points a SolraLor address at a new label id
 * in one labelling system of the shared LabellingManager. Execute checks the arguments in a fixed
 * order, system, label id, then address, and stops at the first one that is missing or invalid
 * with a message. Only after all of them pass is TryUpdateLabelAssociation called, and a false
 * result is reported as a failure.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class PackageLayoutPaneEditor
    {
        internal PackageLayoutPaneEditor() {
            Cmd = new Cmd("UpdateLabelAssociation", "Update label association to specified labelling system.",
                Execute,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to change label in"),
                new MandatoryArgument(AddressArgument, "The associated SolraLor Address"),
                new MandatoryArgument(NewLabelIdArgument, "The new label id"));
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

                // An enum value that parses but is Unknown is rejected here, so the manager is
                // never asked about the Unknown system.
                if (labellingSystemId == LabellingSystemId.Unknown) {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The id must fit a ushort, 0 to 65535; a value such as 70000 or a negative number
                // fails here.
                if (!args.GetUshortValueForArgument(NewLabelIdArgument, out var labelId)) {
                    Console.WriteLine("NewLabelId value was not able to convert to ushort.");
                    return;
                }

                if (!args.GetValueForArgument(AddressArgument, out string addressString)) {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                if (!Address.TryParse(addressString, out var address)) {
                    Console.WriteLine($"Unable to resolve '{addressString}' as address.");
                    return;
                }

                // The association is built from the parsed address, while the printed messages use
                // the text the user typed.
                if (!labellingManager.TryUpdateLabelAssociation(labellingSystemId, new LabelAssociation(address, labelId))) {
                    Console.WriteLine($"Failed to Update Label Association with '{addressString}' as address.");
                    return;
                }


                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystemId.ToString() + ", " +
                                  addressString + ", " + labelId.ToString());
            }
            catch ( Exception e ) {
                // Exceptions from parsing or the manager are caught here, so only their message
                // reaches the console instead of the exception propagating.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }


        private const string LabellingSystemArgument = "LabellingSystem";

        private const string AddressArgument = "Address";

        private const string NewLabelIdArgument = "NewLabelId";

        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        private CmdBase cmd;
    }
}
