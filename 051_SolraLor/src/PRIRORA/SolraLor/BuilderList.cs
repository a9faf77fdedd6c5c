/*
 * Registers an AddTestData console command that reads a labelling system and a label count from
 * the user's arguments and passes them to LabellingManager.AddTestData. The handler checks the
 * arguments in a fixed order: the system must parse as the enum, the system must not be None, and
 * the count must parse as a ushort and be at least 1. It prints a message and returns at the first
 * failure. Any exception thrown while parsing or adding is caught and its message printed, so it
 * does not leave the handler.
 */
namespace PRIRORA.SolraLor
{
    using System;
    using CmdInterp;
    using Labelling;

    internal sealed class BuilderList
    {
        /// <summary>
        /// Read from LabellingManager.Instance, as the other labelling commands in this namespace
        /// also do.
        /// </summary>
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;
        private CmdBase _cmd;
        private const string ArgLabellingSystem = "LabellingSystem";
        private const string ArgLabelCount = "LabelCount";

        internal BuilderList()
        {
            // The command is built once, here; the private setter keeps it fixed afterwards. The
            // handler looks up both arguments by name, so they must use the same constants.
            Cmd = new Cmd(
                "AddTestData",
                "Add labelling test data to specified labelling system.",
                PerformAddTestDataCommand,
                new MandatoryArgument(ArgLabellingSystem, "The labelling system to add label to"),
                new MandatoryArgument(ArgLabelCount, "The amount of labels an associations to create"));

        }

        public CmdBase Cmd
        {
            get { return _cmd; }
            private set
            {
                _cmd = value;
            }
        }
        private void PerformAddTestDataCommand(UserArgumentValues prompts)
        {
            try
            {
                LabellingSystemId system;
                if (!prompts.GetEnumValueForArgument(ArgLabellingSystem, out system))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                // None is a member of the enum and parses successfully, so it has to be refused by
                // a separate check.
                if (system == LabellingSystemId.None)
                {
                    Console.WriteLine(system + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                ushort labelCount;
                // Zero is rejected together with unparsable input, so the manager only ever
                // receives a count from 1 to 65535.
                if (!prompts.GetUshortValueForArgument(ArgLabelCount, out labelCount) || labelCount < 1)
                {
                    Console.WriteLine("LabelCount value was not sufficient.");
                    return;
                }

                _labellingManager.AddTestData(system, labelCount);

                Console.WriteLine("Called AddTestData with " + system + ", " + labelCount + ".");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }

    }
}
