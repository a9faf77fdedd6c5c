/*
 * Defines one command, UpdateLabelAssociation, that reads a labelling system, an address and a new
 * label id and asks the shared LabellingManager instance to update the association for that
 * address. The handler checks its arguments in a fixed order: system, then label id, then address.
 * It stops at the first failure with a console message, so nothing is updated unless all three
 * parse. Exceptions from parsing or the update are caught and printed rather than passed to the
 * command interpreter.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using System;

using Labelling = PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class CommandDesignerDirectoryManager
    {
        /// <summary>
        /// Argument names: the constructor declares the arguments under these strings and the
        /// handler reads them back by the same strings, so both uses must change together.
        /// </summary>
        private const string labellingSystemArg = "LabellingSystem";
        private const string addressArg = "Address";
        private const string newLabelIdArg = "NewLabelId";

        private readonly Labelling.LabellingManager _labellingManager = Labelling.LabellingManager.Instance;
        internal CommandDesignerDirectoryManager()
        {
            Cmd = new Cmd(
                name: "UpdateLabelAssociation",
                description: "Update label association to specified labelling system.",
                action: HandleUpdateLabelAssociation,
                args: new Argument[]
                {
                    new MandatoryArgument(
                        argName: labellingSystemArg,
                        description: "The labelling system to change label in"),
                    new MandatoryArgument(
                        argName: addressArg,
                        description: "The associated SolraLor Address"),
                    new MandatoryArgument(
                        argName: newLabelIdArg,
                        description: "The new label id")
                });
        } // CommandDesignerDirectoryManager

        public CmdBase Cmd { get; private set; }

        private void HandleUpdateLabelAssociation(UserArgumentValues args)
        {
            try
            {
                // LabellingSystem
                if (!args.GetEnumValueForArgument(labellingSystemArg, out Labelling.LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                // An enum value that parses can still be Unknown, which is rejected here before
                // any update is attempted.
                if(labellingSystemId == Labelling.LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // New LabelId
                if (!args.GetUshortValueForArgument(newLabelIdArg, out ushort newLabelId))
                {
                    // Reached when the argument does not convert to the ushort that the label
                    // association takes as its label id.
                    Console.WriteLine("NewLabelId value was not able to convert to ushort.");
                    return;
                }

                // Address
                if (!args.GetValueForArgument(addressArg, out string addressString))
                {
                    Console.WriteLine("Address value was not sufficient.");
                    return;
                }
                // The raw string is kept next to the parsed Address so the failure and success
                // messages echo what the user typed.
                if (!Address.TryParse(addressString, out Address address))
                {
                    Console.WriteLine($"Unable to resolve '{addressString}' as address.");
                    return;
                }

                // Update Label Association
                bool success = _labellingManager.TryUpdateLabelAssociation(labellingSystemId, new Labelling.LabelAssociation(address, newLabelId));

                // A false result from the manager ends the command with a message, so the closing
                // line below is printed only after a successful update.
                if(!success)
                {
                    Console.WriteLine($"Failed to Update Label Association with '{addressString}' as address.");
                    return;
                }

                Console.WriteLine("Called AddLabelAssociationCommand with " + labellingSystemId.ToString()
                                            + ", " + addressString + ", " + newLabelId.ToString());
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        } // HandleUpdateLabelAssociation
    } // CommandDesignerDirectoryManager
} // SolraLor
