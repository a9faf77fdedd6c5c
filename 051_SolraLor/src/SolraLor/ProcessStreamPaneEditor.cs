/*
 * Provides the RemoveLabel command, which deregisters one label id from a chosen labelling system
 * in the shared LabellingManager. Execute validates the system argument, rejecting Unknown, then
 * the label id as a ushort, before calling TryDeregisterLabel.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ProcessStreamPaneEditor
    {
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal ProcessStreamPaneEditor() {
            Cmd = new Cmd("RemoveLabel", "Remove label from specified labelling system.",
                Execute,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to remove label from"),
                new MandatoryArgument(LabelIdArgument, "The label id"));
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        /// <summary>
        /// Each early return leaves the labelling data untouched; the only change is made by the
        /// TryDeregisterLabel call.
        /// </summary>
        private void Execute( UserArgumentValues args ) {
            try {
                if (!args.GetEnumValueForArgument(LabellingSystemArgument, out LabellingSystemId labellingSystemId)) {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                if (labellingSystemId == LabellingSystemId.Unknown) {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // Ids outside 0 to 65535, such as 65536, fail conversion here and nothing is
                // removed.
                if (!args.GetUshortValueForArgument(LabelIdArgument, out var labelId)) {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // A false result prints a warning but does not return, so the closing line below
                // is written in both cases.
                if (!labellingManager.TryDeregisterLabel(labellingSystemId, labelId)) {
                    Console.WriteLine(
                        $"Unable to remove label {labelId}, probably does not exist.");
                }


                Console.WriteLine("Called RemoveLabelCommand with " + labellingSystemId.ToString() + ", " +
                                  labelId.ToString());
            }
            catch ( Exception e ) {
                // Exceptions are caught here so only their message reaches the console.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }


        private const string LabellingSystemArgument = "LabellingSystem";

        private const string LabelIdArgument = "LabelId";

        private CmdBase cmd;
    }
}
