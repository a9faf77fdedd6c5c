/*
 * Builds a "RemoveLabel" console command that takes a labelling system and a label id, checks each
 * one in turn, and then asks the labelling manager to deregister that label. The handler is bound
 * into the Cmd at construction, so callers only read the Cmd property and register it with the
 * interpreter. Each failed check prints a message and returns before the manager is called.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;
using System;

namespace PRIRORA.SolraLor
{
    internal sealed class ActionToken
    {
        private CmdBase cmd;
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private const string LabellingSystemArgName = "LabellingSystem";
        private const string LabelIdArgName = "LabelId";

        internal ActionToken()
        {
            Cmd = new Cmd("RemoveLabel", "Remove label from specified labelling system.", RemoveLabel,
                new MandatoryArgument(LabellingSystemArgName, "The labelling system to remove label from"),
                new MandatoryArgument(LabelIdArgName, "The label id"));
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        private void RemoveLabel(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(LabellingSystemArgName, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unknown is a member of the enum, so the parse above can return it; it is
                // rejected here because it names no real system.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The id is read as a ushort, so only text that this conversion accepts ever
                // reaches TryDeregisterLabel.
                if (!args.GetUshortValueForArgument(LabelIdArgName, out ushort labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                if (!labellingManager.TryDeregisterLabel(labellingSystemId, labelId))
                {
                    Console.WriteLine(string.Format("Unable to remove label {0}, probably does not exist.", labelId));
                }

                Console.WriteLine($"Called RemoveLabelCommand with " + labellingSystemId.ToString() + ", " + labelId.ToString());
                return;
            }
            catch (Exception ex)
            {
                // Any exception from parsing or deregistering is only printed, so the interpreter
                // keeps running.
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }
    }
}
