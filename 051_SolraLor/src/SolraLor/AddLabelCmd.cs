/*
 * Provides the "AddLabel" console command, which stores a label (id plus name) in one labelling
 * system through LabellingManager.Instance. The constructor declares three mandatory arguments,
 * and CmdCallback reads them in order: system, then id, then name. Each failed read prints a
 * message and returns. The label is then passed to UpdateLabel, and any exception is caught and
 * printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    sealed class AddLabelCmd
    {
        const string laselIngSystemArg = "LabellingSystem";
        const string labelIdArg = "LabelId";
        const string labelNameArg = "Name";

        readonly LabellingManager labelsManager = LabellingManager.Instance;

        public  CmdBase Cmd { get; private set; }

        internal AddLabelCmd()
        {
            Cmd = new Cmd(
                // Command string
                "AddLabel",
                // The description
                "Add label to specified labelling system.",
                // The Callback
                CmdCallback,
                // The labelling system identifier
                new MandatoryArgument(
                    laselIngSystemArg,
                    "The labelling system to add label to"),
                // The label id
                new MandatoryArgument(
                    labelIdArg,
                    "The label id"),
                // The label name
                new MandatoryArgument(
                    labelNameArg,
                    "The label name"));
        }

        /// <summary>
        /// Checks run in the same order as the arguments are declared, and nothing reaches the
        /// manager until all three are valid.
        /// </summary>
        void CmdCallback(UserArgumentValues argsUsed)
        {
            try
            {
                if (!argsUsed.GetEnumValueForArgument(laselIngSystemArg, out LabellingSystemId labellingSystemId))
                {
                    System.Console.WriteLine($"{laselIngSystemArg} value was not sufficient.");
                    return;
                }
                // Unknown reads as a valid enum value but is refused as a target.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    System.Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }
                // The id has to fit a ushort, so its range is 0 to 65535.
                if (!argsUsed.GetUshortValueForArgument(labelIdArg, out ushort labelId))
                {
                    System.Console.WriteLine($"{labelIdArg} value was not sufficient.");
                    return;
                }
                if (!argsUsed.GetValueForArgument(labelNameArg, out string labelName))
                {
                    System.Console.WriteLine($"{labelNameArg} value was not sufficient.");
                    return;
                }
                Label label = new Label(labelId, labelName);
                // UpdateLabel returns no result to check, so the success line below prints
                // whenever this call does not throw.
                labelsManager.UpdateLabel(labellingSystemId, label);
                System.Console.WriteLine($"Called AddLabelCommand with {labellingSystemId.ToString()}, {labelId.ToString()}, {labelName}");
            }
            catch (Exception e)
            {
                // Catches any exception from the reads or the manager, so the interpreter keeps
                // running.
                System.Console.WriteLine($"Encountered an error showing all labels received: {e.Message}");
            }
        }
    }
}
