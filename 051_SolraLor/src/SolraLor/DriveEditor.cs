/*
 * Provides a "RemoveLabel" command that parses a labelling system and a numeric label id, then
 * asks the shared LabellingManager to deregister that label. Validation stops at the first bad
 * argument, and exceptions are caught and printed.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Removes labels from configured 'input and output types'
    /// </summary>
    internal sealed class DriveEditor
    {
        private const string LabellingSystemArgument = "LabellingSystem";
        private const string LabelIdArgument = "LabelId";

        /// <summary>
        /// Backing field for Cmd, assigned once in the constructor.
        /// </summary>
        private CmdBase cmd;

        /// <summary>
        /// Holds the LabellingManager singleton, shared with the other label commands.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal DriveEditor()
        {
            this.Cmd = new Cmd("RemoveLabel", "Remove label from specified labelling system.", this.RemoveLabel,
                new MandatoryArgument(LabellingSystemArgument, "The labelling system to remove label from", Array.Empty<object>()),
                new MandatoryArgument(LabelIdArgument, "The label id", Array.Empty<object>()));
        }

        public CmdBase Cmd { get => this.cmd; private set => this.cmd = value; }

        private void RemoveLabel(UserArgumentValues args)
        {
            try
            {
                // Unknown parses as an enum value, so it needs its own check after a successful
                // parse.
                if (!args.GetEnumValueForArgument(LabellingSystemArgument, out LabellingSystemId labellingSystem))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }
                else if (labellingSystem == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystem + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                // The id is read as a ushort, which is the type TryDeregisterLabel takes here.
                if (!args.GetUshortValueForArgument(LabelIdArgument, out ushort labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }


                // Unlike RemoveLabelAssociation, a failed deregistration does not return, so the
                // "Called RemoveLabelCommand" line prints after the failure message as well.
                if (!this.labellingManager.TryDeregisterLabel(labellingSystem, labelId))
                {
                    Console.WriteLine($"Unable to remove label {labelId}, probably does not exist.");
                }

                Console.WriteLine("Called RemoveLabelCommand with " + labellingSystem + ", " + labelId);
            }
            catch (Exception exc)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + exc.Message);
            }
        }
    }
}
