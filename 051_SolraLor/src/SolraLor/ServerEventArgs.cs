/*
 * Defines the AddTestData console command, which asks the shared LabellingManager to generate a
 * given number of test labels and associations in one labelling system. The handler validates the
 * system id and rejects Unknown. It then requires a count that converts to a ushort and is at
 * least 1, calls AddTestData, and echoes the inputs back. Exceptions are caught and their message
 * printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ServerEventArgs
    {
        #region Public Properties

        public CmdBase Cmd { get; private set; }

        #endregion

        #region Vivacious - Constructor

        internal ServerEventArgs()
        {
            Cmd = new Cmd("AddTestData", "Add labelling test data to specified labelling system.", AddTestData, new Argument[]
            {
                new MandatoryArgument(LabellingSystemID, "The labelling system to add label to"),

                new MandatoryArgument(LabelCountID, "The amount of labels an associations to create"),
            });
        }
        
        #endregion

        #region Private methods

        void AddTestData(UserArgumentValues args)
        {
            try
            {
                if (!args.GetEnumValueForArgument(LabellingSystemID, out LabellingSystemId input))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                if (input == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(input.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The ushort conversion caps the count at 65535 and the extra check rejects 0, so
                // valid counts run from 1 to 65535.
                if (!args.GetUshortValueForArgument(LabelCountID, out ushort count) || count < 1)
                {
                    Console.WriteLine("LabelCount value was not sufficient.");
                    return;
                }

                // What data is created for a given count is decided entirely by
                // LabellingManager.AddTestData.
                m_Labelling.AddTestData(input, count);

                Console.WriteLine("Called AddTestData with " + input.ToString() + ", " + count.ToString() + ".");
            }
            catch (Exception exception)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + exception.Message);
            }
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Taken from the singleton when the command object is constructed.
        /// </summary>
        LabellingManager m_Labelling = LabellingManager.Instance;

        const string LabellingSystemID = "LabellingSystem";
        const string LabelCountID = "LabelCount";

        #endregion
    }
}
