/*
 * Provides an AddLabel console command that reads a labelling system, a numeric label id and a
 * name, then passes a new Label to the shared LabellingManager through UpdateLabel. The arguments
 * are checked in order: system, then id, then name. The first failure prints a message and stops,
 * so nothing is updated unless all three are read. The command is built once in the constructor
 * and exposed through a property with a private setter.
 */
using PRIRORA.SolraLor.Labelling;
using PRIRORA.CmdInterp;
using System;

namespace SolraLor
{
    internal sealed class SelectionTreeEditorSerializer
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string LabelIdArgument = "LabelId";
        private const string NameArgument = "Name";

        /// <summary>
        /// Taken from LabellingManager.Instance, so the label change goes to the same manager that
        /// other users of Instance see.
        /// </summary>
        private readonly LabellingManager labellingManager
            = LabellingManager.Instance;

        private CmdBase cmd;

        internal SelectionTreeEditorSerializer()
        {
            Cmd = new Cmd
            (
                Verb: "AddLabel",
                Description: "Add label to specified labelling system.",
                CmdAction: this.AddLabel,
                Arguments: new Argument[] 
                    {
                        new MandatoryArgument(LabellingSystemArgument, "The labelling system to add label to" ),
                        new MandatoryArgument(LabelIdArgument, "The label id"  ),
                        new MandatoryArgument(NameArgument, "The label name" )
                    }
            );
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        private void AddLabel(UserArgumentValues arguments)
        {
            try
            {
                // A system name that does not read as a LabellingSystemId stops the command here.
                if (!arguments.GetEnumValueForArgument(SelectionTreeEditorSerializer.LabellingSystemArgument, out LabellingSystemId labellingSystem))
                {
                    Console.WriteLine($"{SelectionTreeEditorSerializer.LabellingSystemArgument} value was not sufficient.");
                    return;
                }

                // None is a value of the enum but is rejected as a target. The message names
                // LabelsDatabaseSystem through nameof, not the enum type that was parsed.
                if (labellingSystem == LabellingSystemId.None)
                {
                    Console.WriteLine($"{labellingSystem} is not a valid {nameof(LabelsDatabaseSystem)}.");
                    return;
                }

                // The id must come out as a ushort; otherwise the command stops before the name is
                // read.
                if (!arguments.GetUshortValueForArgument(SelectionTreeEditorSerializer.LabelIdArgument, out ushort labelId))
                {
                    Console.WriteLine($"{SelectionTreeEditorSerializer.LabelIdArgument} value was not sufficient.");
                    return;
                }

                if (!arguments.GetValueForArgument(SelectionTreeEditorSerializer.NameArgument, out var labelName))
                {
                    Console.WriteLine($"{SelectionTreeEditorSerializer.NameArgument} value was not sufficient.");
                    return;
                }

                // Runs only after all three arguments have been read. Its success is not checked,
                // and the confirmation below prints whenever no exception is thrown.
                this.labellingManager.UpdateLabel(
                    labellingSystem,
                    new Label(labelId, labelName));

                Console.WriteLine($"Called AddLabelCommand with {labellingSystem.ToString()}, {labelId.ToString()}, {labelName}");
            }
            catch (Exception exception)
            {
                Console.WriteLine($"Encountered an error showing all labels received: {exception.Message}");
            }
        }
    }
}
