/*
 * Implements the RemoveLabel console command, which deletes a label by id from a chosen labelling
 * system. The constructor registers the command with the labelling system and the label id as
 * mandatory arguments. The handler validates both, returning at the first invalid one, and then
 * asks the labelling manager to deregister the label.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class EmulatorStream
    {
        #region Members

        private const string ArgLabellingSystem = "LabellingSystem";
        private const string ArgLabelId         = "LabelId";
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;
        private CmdBase _cmd;
        #endregion

        #region Cmd

        public CmdBase Cmd { get { return _cmd; } private set { _cmd = value; } }

        #endregion Cmd
        #region Constructors

        // Constructor
        internal EmulatorStream()
        {
            Cmd = new Cmd(
                "RemoveLabel",
                "Remove label from specified labelling system.",
                UnregisterDialog,
                new MandatoryArgument(ArgLabellingSystem, "The labelling system to remove label from"),
                new MandatoryArgument(ArgLabelId, "The label id")
            );
        }

        #endregion

        #region Implementation
        private void UnregisterDialog(UserArgumentValues args)
        {
            try
            {
                // Both a failed conversion and the Unknown value stop the command before the
                // manager is touched.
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

                // The id must fit a ushort, so a value outside 0 to 65535 stops the command here.
                if (!args.GetUshortValueForArgument(ArgLabelId, out ushort labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }
                // A false result only prints a warning and does not return. The closing "Called
                // RemoveLabelCommand" line therefore appears whether or not a label was removed.
                if (!_labellingManager.TryDeregisterLabel(labellingSystem, labelId))
                {
                    Console.WriteLine($"Unable to remove label {labelId}, probably does not exist.");
                }

                Console.WriteLine("Called RemoveLabelCommand with " + labellingSystem + ", " + labelId);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }

        #endregion 
    }
}
