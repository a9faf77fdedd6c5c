/*
 * Defines the console command that puts a label, an id paired with a name, into one labelling
 * system. The constructor registers Run under a Cmd with three mandatory arguments. Run reads the
 * labelling system, the id and the name in that order, printing a message and stopping at the
 * first that fails. It then passes a new Label to the labelling manager's UpdateLabel.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Labelling;
    using System;

    /// <summary>
    /// A command which adds a label to a LabellingSystem.
    /// </summary>
    internal sealed class AddLabelCommand
    {
        //Cmd Arg names
        private const string LabellingSystemArgName = "LabellingSystem";
        private const string LabelIdArgName = "LabelId";
        private const string NameArgName = "Name";
        private CmdBase command;
        /// <summary>
        /// Obtained from LabellingManager.Instance when the command is constructed and used by Run
        /// for the update.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal AddLabelCommand()
        {
            Cmd = new Cmd(
                "AddLabel",
                "Add label to specified labelling system.",
                this.Run,
                new MandatoryArgument(LabellingSystemArgName, "The labelling system to add label to"),
                new MandatoryArgument(LabelIdArgName, "The label id"),
                new MandatoryArgument(NameArgName, "The label name"));
        }

        /// <summary>
        /// Gets a command for addding label.
        /// </summary>
        public CmdBase Cmd { get => this.command; private set => this.command = value; }

        /// <summary>
        /// Runs the command.
        /// </summary>
        private void Run(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(
                    LabellingSystemArgName,
                    out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // The enum can parse to Unknown, which is not a usable target, so it is turned
                // away here.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystemId.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                if (!args.GetUshortValueForArgument(
                    LabelIdArgName,
                    out ushort labelId))
                {
                    Console.WriteLine("LabelId value was not sufficient.");
                    return;
                }

                // The name is taken as free text, with no further check on its content.
                if (!args.GetValueForArgument(
                   NameArgName,
                   out string labelName))
                {
                    Console.WriteLine($"{NameArgName} value was not sufficient.");
                    return;
                }

                // UpdateLabel returns nothing that is checked here, so the confirmation line is
                // printed whenever the call does not throw; an exception goes to the catch below
                // instead.
                this.labellingManager.UpdateLabel(labellingSystemId, new Label(labelId, labelName));
                Console.WriteLine("Called AddLabelCommand with " + labellingSystemId.ToString() + ", " + labelId.ToString() + ", " + labelName);
            }
            catch (Exception e)
            {
                // Exceptions from any step, including UpdateLabel, are caught and only their
                // message is printed, so the error does not propagate out of Run.
                Console.WriteLine($"Encountered an error showing all labels received: {e.Message}");
            }
        }
    }
}
