/*
 * Provides the AddTestData command, which asks the shared labelling manager to add a given number
 * of test labels and associations to one labelling system. Execute validates the system and a
 * count of at least one, then makes a single AddTestData call and prints a confirmation.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class PackageConverterPluginEventArgs
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string LabelCountArgument = "LabelCount";

        /// <summary>
        /// The same manager singleton the other label commands use, so the generated data appears
        /// in their listings.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private CmdBase cmd;

        internal PackageConverterPluginEventArgs()
        {
            Cmd = new Cmd
            (
                "AddTestData", "Add labelling test data to specified labelling system.",
                Execute,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to add label to"),
                new MandatoryArgument(LabelCountArgument, "The amount of labels an associations to create")
            );
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }
        
        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                if (!arguments.GetEnumValueForArgument(
                    LabellingSystemArgument, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                // Unknown is refused here even though the enum parse succeeded.
                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine($"{labellingSystemId.ToString()} is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The count must convert to a ushort and be at least 1, so valid counts run from 1
                // to 65535; "0" parses but is rejected by the second condition.
                if (!arguments.GetUshortValueForArgument(LabelCountArgument, out var labelCount) ||
                    labelCount < 1)
                {
                    Console.WriteLine("LabelCount value was not sufficient.");
                    return;
                }

                // The call returns nothing to check, so the confirmation below prints whenever it
                // does not throw.
                labellingManager.AddTestData(labellingSystemId, labelCount);

                Console.WriteLine("Called AddTestData with " + labellingSystemId.ToString() + ", " + labelCount.ToString() + ".");
            }
            catch (Exception e)
            {
                // Exceptions from the manager while adding data land here and are printed.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }
    }
}
