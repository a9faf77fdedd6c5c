/*
 * Defines an "AddTestData" console command that asks the shared labelling manager to create a
 * given number of test labels for one labelling system. The command is built once in the
 * constructor and exposed through Cmd. The handler checks its arguments in order, and on the first
 * bad one it prints the reason and returns instead of throwing.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Labelling;

    /// <remarks>Intended to be thread-confined.</remarks>
    internal sealed class ImageAttributeDirectoryManager
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string LabelCountArgument = "LabelCount";
       
        private CmdBase cmd;
        /// <summary>
        /// The singleton instance, so test data lands in the same store that the other label
        /// commands use.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal ImageAttributeDirectoryManager()
        {
            Cmd = new Cmd
            (
                "AddTestData",
                "Add labelling test data to specified labelling system.",
                this.AddTestData,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to add label to", Array.Empty<object>()),
                new MandatoryArgument(LabelCountArgument, "The amount of labels an associations to create", Array.Empty<object>())
            );
        }

        public CmdBase Cmd
        {
            get
            {
                return cmd;
            }

            private set
            {
                cmd = value;
            }
        }

        private void AddTestData(UserArgumentValues arguments)
        {
            try
            {
                LabellingSystemId labellingSystem;
                // An enum value can parse and still be None, so None is rejected in a separate
                // check below.
                if (!arguments.GetEnumValueForArgument(ImageAttributeDirectoryManager.LabellingSystemArgument, out labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                if (labellingSystem == LabellingSystemId.None)
                {
                    Console.WriteLine(labellingSystem + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                ushort labelCount;
                // The count is compared only after it parses; 0 is rejected, and the ushort type
                // caps it at 65535.
                if (!arguments.GetUshortValueForArgument(ImageAttributeDirectoryManager.LabelCountArgument, out labelCount) || labelCount < 1)
                {
                    Console.WriteLine("LabelCount value was not sufficient.");
                    return;
                }

                labellingManager.AddTestData(labellingSystem, labelCount);
                
                Console.WriteLine("Called AddTestData with " + labellingSystem + ", " + labelCount + ".");
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }
    }
}
