using System;
using System.Runtime.Serialization.Json;
using PRIRORA.SolraLor;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.Utils;

namespace SolraLor
{
    /// <summary>
    /// A class to register SolraLor commands.
    /// </summary>
    internal sealed class PaneAttributeOutlineAttribute
    {
        /// <summary>
        /// The LabellingManager instance.
        /// </summary>
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;

        #region Constructors
        /// <summary>
        /// Create a new instance of this command register class.
        /// </summary>
        internal PaneAttributeOutlineAttribute()
        {
            // A label is removed by its numeric id alone; the name plays no part.
            Cmd = new Cmd("RemoveLabel",
              "Remove label from specified labelling system.",
              CopyBuilder,
              new MandatoryArgument(TheSystem, "The labelling system to remove label from"),
              new MandatoryArgument(LabelId, "The label id")
            );
        }

        #endregion

        #region MethodSignature

        /// <summary>
        /// The Cmd specifying the command's name and default
        /// arguments which can be overridden by passing values
        /// to this class's constructor.
        /// </summary>
        public CmdBase Cmd { get; private set; }
        #endregion

        #region MethodAction

        /// <summary>
        /// The method to determine how to respond to the command.
        /// </summary>
        /// <param name="userParameters">A sequence of user arguments, keyed by the corresponding argument's long name.</param>
        private void CopyBuilder(UserArgumentValues userParameters)
        {
            try
            {
                if (false == userParameters.GetEnumValueForArgument(TheSystem, out LabellingSystemId labellingSystemId))
                {
                    Console.WriteLine("LabellingSystem value was not sufficient.");
                    return;
                }

                if (labellingSystemId == LabellingSystemId.Unknown)
                {
                    Console.WriteLine(labellingSystemId.ToString() + " is not a valid LabelsDatabaseSystem.");
                    return;
                }

                if (false == userParameters.GetUshortValueForArgument(LabelId, out ushort label_id))
                {
                    Console.WriteLine("LabelId value was not able to convert to ushort.");
                    return;
                }


                // A failed removal is reported, but execution carries on, so the confirmation line
                // below is printed as well.
                if (false == _labellingManager.TryDeregisterLabel(labellingSystemId, label_id))
                {
                    Console.WriteLine(string.Format("Unable to remove label {0}, probably does not exist.", label_id));
                }

                Console.WriteLine("Called RemoveLabelCommand with " + labellingSystemId.ToString() + ", " + label_id.ToString());

            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }

        }

        #endregion

        #region OutlineSpec

        #region Arguments

        private const string TheSystem = "LabellingSystem";
        private const string LabelId = "LabelId";

        #endregion

        #endregion

    }
}
