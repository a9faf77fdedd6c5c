/*
 * Defines the RemoveLabel console command, which takes a labelling system and a label id and asks
 * the shared LabellingManager to deregister that label. The handler validates the system id,
 * rejects Unknown, converts the label id to a ushort and then calls TryDeregisterLabel. Exceptions
 * are caught and printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class NodeToken
    {
        #region Public Properties

        public CmdBase Cmd { get; private set; }

        #endregion

        #region Vivacious - Constructor

        internal NodeToken()
        {
            // Only two mandatory arguments are needed, since a label here is identified by its
            // system and id alone, with no address.
            Cmd = new Cmd("RemoveLabel", "Remove label from specified labelling system.", RemoveLabel, new Argument[]
            {
                new MandatoryArgument(LabellingSystemID, "The labelling system to remove label from"),

                new MandatoryArgument(LabelIdID, "The label id"),
            });
        }
        
        #endregion

        #region Private methods

        void RemoveLabel(UserArgumentValues args)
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

                // Values that do not convert to a ushort (0 to 65535) stop the command at this
                // point.
                if (!args.GetUshortValueForArgument(LabelIdID, out ushort labelId))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }

                // A false result prints a warning but does not return, so the closing "Called
                // RemoveLabelCommand" line is printed whichever way the removal went.
                if (!m_Labelling.TryDeregisterLabel(input, labelId))
                {
                    Console.WriteLine($"Unable to remove label {labelId}, probably does not exist.");
                }

                Console.WriteLine("Called RemoveLabelCommand with " + input.ToString() + ", " + labelId.ToString());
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
        const string LabelIdID = "LabelId";

        #endregion
    }
}
