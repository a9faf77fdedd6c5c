/*
 * Implements the AddLabel console command, which stores a label id and name in a chosen labelling
 * system. The constructor registers the command with three mandatory arguments and
 * UnregisterDialog as its handler. The handler validates the labelling system, the id and the name
 * in that order, returning after a message at the first failure. It then passes a new Label to the
 * labelling manager's UpdateLabel.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class DialogFactory
    {
        #region Members

        private const string ArgLabellingSystem = "LabellingSystem";
        private const string ArgLabelId         = "LabelId";
        private const string ArgLabelName       = "Name";
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;
        private CmdBase _cmd;
        #endregion

        #region Cmd

        public CmdBase Cmd { get { return _cmd; } private set { _cmd = value; } }

        #endregion Cmd
        #region Constructors

        // Constructor
        internal DialogFactory()
        {
            Cmd = new Cmd(
                "AddLabel",
                "Add label to specified labelling system.",
                UnregisterDialog,
                new MandatoryArgument(ArgLabellingSystem, "The labelling system to add label to"),
                new MandatoryArgument(ArgLabelId, "The label id"),
                new MandatoryArgument(ArgLabelName, "The label name")
            );
        }

        #endregion

        #region Implementation
        private void UnregisterDialog(UserArgumentValues args)
        {
            try
            {
                // Conversion failure and the Unknown member are rejected separately, so only a
                // concrete labelling system reaches the manager.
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

                // Only values that fit a ushort, 0 to 65535, can come out of this read.
                if (!args.GetUshortValueForArgument(ArgLabelId, out ushort labelId))
                {
                    Console.WriteLine("LabelId value was not sufficient.");
                    return;
                }
                if (!args.GetValueForArgument(ArgLabelName, out string labelName))
                {
                    Console.WriteLine(ArgLabelName + " value was not sufficient.");
                    return;
                }

                // UpdateLabel's result is not checked here, so the success line is printed
                // whenever the call completes without an exception.
                _labellingManager.UpdateLabel(labellingSystem, new Label(labelId, labelName));
                Console.WriteLine("Called AddLabelCommand with " + labellingSystem + ", "
                                  + labelId + ", " + labelName);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }

        #endregion 
    }
}
