/*
 * Defines the RemoveLabel command, which reads a labelling system and a label id and asks the
 * shared LabellingManager to deregister that label. The system must parse and not be Unknown, and
 * the id must convert to a ushort. Each failure prints a message and returns before the manager is
 * called, and exceptions are caught and printed.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;
using System;

using Labelling = PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class SymbolQueueDirectoryManager
    {
        /// <summary>
        /// Argument names used both when declaring the arguments and when reading them in
        /// HandleRemoveLabel, so both uses must change together.
        /// </summary>
        private const string labellingSystemArg = "LabellingSystem";
        private const string labelIdArg = "LabelId";

        private readonly Labelling.LabellingManager _labellingManager = Labelling.LabellingManager.Instance;

        internal SymbolQueueDirectoryManager()
        {
            Cmd = new Cmd(
                name: "RemoveLabel",
                description: "Remove label from specified labelling system.",
                action: HandleRemoveLabel,
                args: new Argument[]
                {
                    new MandatoryArgument(
                        argName: labellingSystemArg,
                        description: "The labelling system to remove label from"),
                    new MandatoryArgument(
                        argName: labelIdArg,
                        description: "The label id")
                });
        } // SymbolQueueDirectoryManager

        public CmdBase Cmd { get; private set; }

        private void HandleRemoveLabel(UserArgumentValues args)
        {
            try
            {
                // LabellingSystem
                if (!args.GetEnumValueForArgument(labellingSystemArg, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                if(labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // Remove Label
                if (!args.GetUshortValueForArgument(labelIdArg, out ushort labelId))
                {
                    // Reached when the label id argument does not convert to the ushort that
                    // TryDeregisterLabel takes.
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // A failed deregistration does not return here, so its message is followed by the
                // closing "Called RemoveLabelCommand" line as well.
                if(!_labellingManager.TryDeregisterLabel(labellingSystemId, labelId))
                {
                    Console.WriteLine($"Unable to remove label {labelId}, probably does not exist.");
                }
                Console.WriteLine("Called RemoveLabelCommand with " + labellingSystemId.ToString()
                                            + ", " + labelId.ToString());
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        } // HandleRemoveLabel
    } // SymbolQueueDirectoryManager
} // SolraLor
