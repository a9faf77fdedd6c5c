/*
 * Provides the AddTestData console command, which asks the LabellingManager singleton to generate
 * a given number of labels and associations in one labelling system. The constructor builds the
 * Cmd held by the Cmd property. The callback validates the system, rejecting Unknown, and a
 * positive ushort count before calling AddTestData, then confirms with a message. Failures and
 * exceptions are only written to the console.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    sealed class NetworkStackEditorSerializer
    {
        const string labellingSystemArg = "LabellingSystem";
        const string labelCountArg = "LabelCount";

        internal NetworkStackEditorSerializer()
        {
            Cmd = new Cmd(
                "AddTestData",
                "Add labelling test data to specified labelling system.",
                OnAddTestData,
                new MandatoryArgument(labellingSystemArg, "The labelling system to add label to"),
                new MandatoryArgument(labelCountArg, "The amount of labels an associations to create"));
        }

        LabellingManager labellingManager = LabellingManager.Instance;

        public CmdBase Cmd { get => cmd; private set => cmd = value; }

        private CmdBase cmd;

        private void OnAddTestData(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(labellingSystemArg, out LabellingSystemId labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // An enum value that parses to Unknown is rejected like a missing argument.
                if (labellingSystem == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystem.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The count must parse as a ushort and be at least 1. So "0" is rejected here, and
                // the largest accepted value is 65535.
                if (!args.GetUshortValueForArgument(labelCountArg, out var labelCount) || labelCount < 1)
                {
                    Console.WriteLine("LabelCount value was not sufficient.");
                    return;
                }

                // If AddTestData throws, the confirmation below is skipped and the catch reports
                // the exception.
                labellingManager.AddTestData(labellingSystem, labelCount);
                Console.WriteLine("Called AddTestData with " + labellingSystem.ToString() + ", " + labelCount.ToString() + ".");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }
    }
}
