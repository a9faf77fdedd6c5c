/*
 * Provides the RemoveLabelAssociation command, which deletes the association held for one SolraLor
 * address in a chosen labelling system of the shared LabellingManager. Execute validates the
 * system, rejecting Unknown, then reads and parses the address, and only then calls
 * TryDeregisterLabelAssociation; each failed step prints a message and returns with nothing
 * changed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class StreamContextPaneEditor
    {
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal StreamContextPaneEditor() {
            Cmd = new Cmd("RemoveLabelAssociation", "Remove label association from specified labelling system.",
                Execute,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to remove label association from."),
                new MandatoryArgument(AddressArgument, "The address of the label association to remove."));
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

                // Unknown is a member of the enum, so parsing accepts it and this separate check
                // keeps it away from the manager.
                if (labellingSystemId == LabellingSystemId.Unknown) {
                    Console.WriteLine("LabellingSystemId is Unknown.");
                    return;
                }

                if (!args.GetValueForArgument(AddressArgument, out string addressString)) {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                // The association is picked by address alone; no label id is read for this
                // command.
                if (!Address.TryParse(addressString, out var address)) {
                    Console.WriteLine($"Unable to resolve '{addressString}' as address.");
                    return;
                }

                // A false result is reported as a probably missing entry and returns before the
                // success line.
                if (!labellingManager.TryDeregisterLabelAssociation(labellingSystemId, address))
                {
                    Console.WriteLine(
                        $"Unable to remove address {address.ToString()} from labelling system: {labellingSystemId.ToString()}, likely doesn't exist.");
                    return;
                }


                // Printed only after the manager reports success.
                Console.WriteLine("Called RemoveLabelAssociationCommand to remove address " + address.ToString() +
                                  " from labelling system: " + labellingSystemId.ToString());
            }
            catch ( Exception e ) {
                // Exceptions are caught so only their message reaches the console.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }


        private const string LabellingSystemArgument = "LabellingSystem";

        private const string AddressArgument = "Address";

        private CmdBase cmd;
    }
}
