/*
 * Builds the AddLabelAssociation command, which registers a new pairing of address and label id in
 * one labelling system of the shared labelling manager. The constructor binds Execute and three
 * mandatory arguments into the Cmd property. Execute reads the system, then the address, then the
 * label id, and stops at the first invalid one with a console message. Only then does it ask the
 * manager to register the association.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class NodeLayoutPluginEventArgs
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string LabelIdArgument = "LabelId";
        private const string AddressArgument = "Address";

        /// <summary>
        /// Shared singleton, so an association registered here shows up in ShowAllLabelAssociations
        /// and can be changed by the update and remove commands.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private CmdBase cmd;

        internal NodeLayoutPluginEventArgs()
        {
            Cmd = new Cmd
            (
                "AddLabelAssociation", "Add label association to specified labelling system.",
                Execute,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to add label to"),
                new MandatoryArgument(AddressArgument, "The associated SolraLor Address"),
                new MandatoryArgument(LabelIdArgument, "The label id")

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

                // A parsed Unknown is not a usable system and ends the run before any other
                // argument is read.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The address is validated before the label id here, so bad input in both prints
                // only the address message.
                if (!arguments.GetValueForArgument(AddressArgument, out var addressText))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }

                if (!Address.TryParse(addressText, out var address))
                {
                    Console.WriteLine("Unable to resolve '" + addressText + "' as address.");
                    return;
                }

                // The label id must convert to a ushort, from 0 to 65535.
                if (!arguments.GetUshortValueForArgument(LabelIdArgument, out var labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // A false return from TryRegisterLabelAssociation ends the run with a failure
                // message naming the address text.
                if (!labellingManager.TryRegisterLabelAssociation(labellingSystemId, new LabelAssociation(address, labelId)))
                {
                    Console.WriteLine("Failed to Register Label Association with '" + addressText + "' as address.");
                    return;
                }

                // The confirmation is reached only when registration returned true.
                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystemId.ToString() + ", " + labelId.ToString() + ", " + addressText);
            }
            catch (Exception e)
            {
                // Exceptions from any step are caught and reduced to their message.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }
    }
}
