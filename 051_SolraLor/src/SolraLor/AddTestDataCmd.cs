/*
 * Provides the "AddTestData" console command, which asks LabellingManager.Instance to generate a
 * given number of test labels for one labelling system. The constructor declares two mandatory
 * arguments. CmdCallback checks the system first and then the count, printing a message and
 * returning on the first failure. After that it passes both values to AddTestData and reports the
 * call, catching and printing any exception.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    sealed class AddTestDataCmd
    {
        const string laselIngSystemArg = "LabellingSystem";
        const string labelsCountArg = "LabelCount";

        readonly LabellingManager labelsManager = LabellingManager.Instance;

        public CmdBase Cmd { get; private set; }

        internal AddTestDataCmd()
        {
            Cmd = new Cmd(
                // Command string
                "AddTestData",
                // The description
                "Add labelling test data to specified labelling system.",
                // The Callback
                CmdCallback,
                // The labelling system identifier
                new MandatoryArgument(
                    laselIngSystemArg,
                    "The labelling system to add label to"),
                // The label count
                new MandatoryArgument(
                    labelsCountArg,
                    "The amount of labels an associations to create")
                );
        }

        void CmdCallback(UserArgumentValues argsUsed)
        {
            try
            {
                if(!argsUsed.GetEnumValueForArgument(laselIngSystemArg, out LabellingSystemId labellingSystemId))
                {
                    System.Console.WriteLine($"{laselIngSystemArg} value was not sufficient.");
                    return;
                }
                // Unknown is rejected even though it reads as a valid enum value.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    System.Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }
                // The count has to read as a ushort and be at least 1. For example, "0" reads
                // successfully but fails the second test, so the count is 1 to 65535.
                if(!argsUsed.GetUshortValueForArgument(labelsCountArg, out ushort labelsCount) || labelsCount < 1)
                {
                    System.Console.WriteLine($"{labelsCountArg} value was not sufficient.");
                    return;
                }
                // Only the system and the count are passed; the manager decides which labels and
                // associations are produced.
                labelsManager.AddTestData(labellingSystemId, labelsCount);
                System.Console.WriteLine($"Called AddTestData with {labellingSystemId.ToString()}, {labelsCount.ToString()}.");

            }
            catch (Exception e)
            {
                // Catches exceptions from the reads and from the manager call.
                System.Console.WriteLine($"Encountered an error showing all labels received: {e.Message}");
            }
        }
    }
}
