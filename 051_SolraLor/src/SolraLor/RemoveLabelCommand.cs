/*
 * Defines the console command that removes a label, selected by its id, from one labelling system.
 * Run checks the labelling system and then the ushort label id, stopping with a message at the
 * first bad value. It then asks the labelling manager to deregister the label.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Labelling;
    using System;

    internal sealed class RemoveLabelCommand
    {
        //Cmd Arg names
        private const string LabellingSystemArgName = "LabellingSystem";
        private const string LabelIdArgName = "LabelId";
        private CmdBase command;
        /// <summary>
        /// Taken from LabellingManager.Instance at construction and used by Run.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal RemoveLabelCommand()
        {
            Cmd = new Cmd(
                "RemoveLabel",
                "Remove label from specified labelling system.",
                this.Run,
                new MandatoryArgument(LabellingSystemArgName, "The labelling system to remove label from"),
                new MandatoryArgument(LabelIdArgName, "The label id"));
        }

        /// <summary>
        /// Gets a command for removing a label.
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

                // A parse that yields Unknown names no real system and ends the command.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystemId.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The id is read as a ushort, the same type AddLabelCommand uses when it adds
                // labels.
                if (!args.GetUshortValueForArgument(
                    LabelIdArgName,
                    out ushort labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // A false result from the manager is reported as a label that probably does not
                // exist.
                if (!this.labellingManager.TryDeregisterLabel(labellingSystemId, labelId))
                {
                    Console.WriteLine($"Unable to remove label {labelId}, probably does not exist.");
                }

                Console.WriteLine("Called RemoveLabelCommand with " + labellingSystemId.ToString() + ", " + labelId.ToString());
            }
            catch (Exception e)
            {
                // An exception at any step is caught and only its message is printed.
                Console.WriteLine($"Encountered an error showing all labels received: {e.Message}");
            }
        }
    }
}
