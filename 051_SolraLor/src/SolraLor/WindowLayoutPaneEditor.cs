/*
 * Provides the AddTestData command, which asks the shared LabellingManager to generate a given
 * amount of test data in one labelling system. Execute validates the system, rejecting Unknown,
 * and a positive ushort count before calling AddTestData.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class WindowLayoutPaneEditor
    {
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal WindowLayoutPaneEditor()
        {
            Cmd = new Cmd("AddTestData", "Add labelling test data to specified labelling system.", Execute,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to add label to"),
                new MandatoryArgument(LabelCountArgument, "The amount of labels an associations to create"));
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        private void Execute( UserArgumentValues args )
        {
            try
            {
                if (!args.GetEnumValueForArgument(LabellingSystemArgument, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The count must be 1 to 65535: 0 fails the explicit check and values above 65535
                // fail the ushort conversion, so a count of 5 passes while 0 prints the error.
                if (!args.GetUshortValueForArgument(LabelCountArgument, out var labelCount) || labelCount < 1)
                {
                    Console.WriteLine("LabelCount value was not sufficient.");
                    return;
                }

                // The count is passed on as the ushort read above; what gets created from it is
                // decided inside AddTestData.
                labellingManager.AddTestData(labellingSystemId, labelCount);

                Console.WriteLine("Called AddTestData with " + labellingSystemId.ToString() + ", " +
                                  labelCount.ToString() + ".");
            }
            catch ( Exception e )
            {
                // Exceptions from the manager are caught and only their message is printed.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }


        private const string LabellingSystemArgument = "LabellingSystem";

        private const string LabelCountArgument = "LabelCount";

        private CmdBase cmd;
    }
}
