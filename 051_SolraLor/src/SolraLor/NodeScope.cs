/*
 * Implements AddTestData, a command that asks the labelling manager to generate a given amount of
 * test data in one labelling system. The constructor registers the labelling system and the count
 * as mandatory arguments. The handler validates both, then calls AddTestData and prints the result
 * or the message of any exception.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class NodeScope
    {
        #region Members

        private const string ArgLabellingSystem = "LabellingSystem";
        private const string ArgLabelCount      = "LabelCount";
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;
        private CmdBase _cmd;
        #endregion

        #region Cmd

        public CmdBase Cmd { get { return _cmd; } private set { _cmd = value; } }

        #endregion Cmd
        #region Constructors

        // Constructor
        internal NodeScope()
        {
            Cmd = new Cmd(
                "AddTestData",
                "Add labelling test data to specified labelling system.",
                UnregisterDialog,
                new MandatoryArgument(ArgLabellingSystem, "The labelling system to add label to"),
                new MandatoryArgument(ArgLabelCount, "The amount of labels an associations to create")
            );
        }

        #endregion

        #region Implementation
        private void UnregisterDialog(UserArgumentValues args)
        {
            try
            {
                // A failed enum conversion and an explicit Unknown are both rejected before any
                // data is created.
                if (!args.GetEnumValueForArgument(ArgLabellingSystem, out LabellingSystemId labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                if (labellingSystem == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystem + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The count must convert to a ushort and be at least 1, so it ranges from 1 to
                // 65535. For example, "0" converts but is refused by the second condition, while
                // non-numeric text fails the conversion itself.
                if (!args.GetUshortValueForArgument(ArgLabelCount, out ushort labelNumber) || labelNumber < 1)
                {
                    Console.WriteLine("LabelCount value was not sufficient.");
                    return;
                }

                _labellingManager.AddTestData(labellingSystem, labelNumber);
                Console.WriteLine("Called AddTestData with " + labellingSystem + ", " + labelNumber + ".");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }

        #endregion 
    }
}
