/*
 * Provides the RemoveLabel console command, which deletes a label id from one labelling system in
 * the LabellingManager singleton. The constructor builds the Cmd and stores it in the Cmd
 * property. The callback checks the labelling system, rejecting Unknown, and then the ushort label
 * id before calling TryDeregisterLabel. Any argument failure stops the command with a message.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    sealed class ConditionInvokerEditorSerializer
    {
        const string labellingSystemArg = "LabellingSystem";
        const string labelIdArg = "LabelId";

        internal ConditionInvokerEditorSerializer()
        {
            Cmd = new Cmd(
                "RemoveLabel",
                "Remove label from specified labelling system.",
                OnRemoveLabel,
                new MandatoryArgument(labellingSystemArg, "The labelling system to remove label from"),
                new MandatoryArgument(labelIdArg, "The label id"));
        }

        LabellingManager labellingManager = LabellingManager.Instance;

        public CmdBase Cmd { get => cmd; private set => cmd = value; }

        private CmdBase cmd;

        private void OnRemoveLabel(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(labellingSystemArg, out LabellingSystemId labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // A parsed value of Unknown is treated the same as a missing argument.
                if (labellingSystem == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystem.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The label id must convert to a ushort, so ids range from 0 to 65535.
                if (!args.GetUshortValueForArgument(labelIdArg, out var labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // No return follows this branch, so the "Called RemoveLabelCommand" line is
                // printed whether or not the label was removed.
                if (!labellingManager.TryDeregisterLabel(labellingSystem, labelId))
                {
                    Console.WriteLine($"Unable to remove label {labelId}, probably does not exist.");
                }

                Console.WriteLine("Called RemoveLabelCommand with " + labellingSystem.ToString() + ", " + labelId.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }
    }
}
