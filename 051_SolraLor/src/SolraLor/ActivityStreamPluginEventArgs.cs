/*
 * Builds the RemoveLabel console command, which removes a label by id from one labelling system of
 * the shared labelling manager. The constructor pairs Execute with two mandatory arguments and
 * exposes the result through Cmd. Execute validates the system and the label id, then asks the
 * manager to deregister the label.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ActivityStreamPluginEventArgs
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string LabelIdArgument = "LabelId";

        /// <summary>
        /// This is the same singleton manager that the other label commands use, so a removal here
        /// is seen by their listings.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private CmdBase cmd;

        internal ActivityStreamPluginEventArgs()
        {
            Cmd = new Cmd
            (
                "RemoveLabel", "Remove label from specified labelling system.",
                Execute,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to remove label from"),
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

                // A parse that yields Unknown is refused separately, before any label id is read.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The id must convert to a ushort, which gives a range of 0 to 65535.
                if (!arguments.GetUshortValueForArgument(LabelIdArgument, out var labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // A failed removal prints a warning but does not return, so the confirmation line
                // below prints whether or not the label was removed.
                if (!labellingManager.TryDeregisterLabel(labellingSystemId, labelId))
                {
                    Console.WriteLine($"Unable to remove label {labelId}, probably does not exist.");
                }
                
                Console.WriteLine("Called RemoveLabelCommand with " + labellingSystemId.ToString() + ", " + labelId.ToString());
            }
            catch (Exception e)
            {
                // Exceptions thrown inside the try block are reported as text and do not escalate.
                Console.WriteLine(
                    "Encountered an error showing all labels received: " + e.Message);
            }
        }
    }
}
