/*
 * Provides the "RemoveLabel" console command, which deletes one label id from a labelling system
 * through LabellingManager.Instance. The constructor declares two mandatory arguments. CmdCallback
 * reads the system and rejects Unknown, then reads the id as a ushort, and returns with a message
 * at the first failure. It then calls TryDeregisterLabel and prints the outcome, catching and
 * printing any exception.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    sealed class RemoveLabelCmd
    {
        const string laselIngSystemArg = "LabellingSystem";
        const string labelIdArg = "LabelId";

        /// <summary>
        /// Reads the same LabellingManager.Instance property that AddLabelCmd uses to add labels.
        /// </summary>
        readonly LabellingManager labelsManager = LabellingManager.Instance;

        public CmdBase Cmd { get; private set; }

        internal RemoveLabelCmd()
        {
            Cmd = new Cmd(
                // Command string
                "RemoveLabel",
                // The description
                "Remove label from specified labelling system.",
                // The Callback
                CmdCallback,
                // The labelling system identifier
                new MandatoryArgument(
                    laselIngSystemArg,
                    "The labelling system to remove label from"),
                // The label id
                new MandatoryArgument(
                    labelIdArg,
                    "The label id"));
        }

        void CmdCallback(UserArgumentValues argsUsed)
        {
            try
            {
                if (!argsUsed.GetEnumValueForArgument(laselIngSystemArg, out LabellingSystemId labellingSystemId))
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
                // The id is read as a ushort, the same type AddLabelCmd uses, so it is in the
                // range 0 to 65535.
                if (!argsUsed.GetUshortValueForArgument(labelIdArg, out ushort labelId))
                {
                    System.Console.WriteLine($"{labelIdArg} value was not able to convert to ushort.");
                    return;
                }

                // A false result prints a message but does not return, so the "Called" line below
                // prints after both outcomes.
                if (!labelsManager.TryDeregisterLabel(labellingSystemId, labelId))
                {
                    System.Console.WriteLine($"Unable to remove label {labelId}, probably does not exist.");
                }
                System.Console.WriteLine($"Called RemoveLabelCommand with {labellingSystemId.ToString()}, {labelId.ToString()}");

            }
            catch (Exception e)
            {
                // Catches any exception from the reads or the manager, so the interpreter keeps
                // running.
                System.Console.WriteLine($"Encountered an error showing all labels received: {e.Message}");
            }
        }
    }
}
