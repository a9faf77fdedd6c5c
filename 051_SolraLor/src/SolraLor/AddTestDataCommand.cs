/*
 * Defines the console command that asks the labelling manager to generate a given number of test
 * labels for one labelling system. Run validates the system and the count, stopping with a printed
 * message at the first bad value, then calls AddTestData with both.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Labelling;
    using System;

    internal sealed class AddTestDataCommand
    {
        //Cmd Arg names
        private const string LabellingSystemArgName = "LabellingSystem";
        private const string LabelCountArgName = "LabelCount";
        private CmdBase command;
        /// <summary>
        /// Fetched from LabellingManager.Instance at construction and used only in Run.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal AddTestDataCommand()
        {
            Cmd = new Cmd(
                "AddTestData",
                "Add labelling test data to specified labelling system.",
                this.Run,
                new MandatoryArgument(LabellingSystemArgName, "The labelling system to add label to"),
                new MandatoryArgument(LabelCountArgName, "The amount of labels an associations to create"));
        }

        /// <summary>
        /// Gets a command for adding test data.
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

                // A parsed value of Unknown names no real system, so nothing is generated for it.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystemId.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The count must parse as a ushort and be at least 1, so it lies between 1 and
                // 65535; a value of 0 parses but is rejected by the second test. Because of
                // short-circuit evaluation, labelCount is only compared when the parse succeeded.
                if (!args.GetUshortValueForArgument(
                    LabelCountArgName,
                    out ushort labelCount)
                    || labelCount < 1)
                {
                    Console.WriteLine("LabelCount value was not sufficient.");
                    return;
                }

                // How labels and associations are built from the count is left to the manager;
                // this command only passes the validated values on.
                this.labellingManager.AddTestData(labellingSystemId, labelCount);
                Console.WriteLine($"Called AddTestData with {labellingSystemId.ToString()}, {labelCount.ToString()}.");
            }
            catch (Exception e)
            {
                // Any exception is reduced to its message on the console rather than leaving Run.
                Console.WriteLine($"Encountered an error showing all labels received: {e.Message}");
            }
        }
    }
}
