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
    internal sealed class ActivatorEditorOutlineAttribute
    {
        /// <summary>
        /// The LabellingManager instance.
        /// </summary>
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;

        #region Constructors
        /// <summary>
        /// Create a new instance of this command register class.
        /// </summary>
        internal ActivatorEditorOutlineAttribute()
        {
            // Label ids are limited to the ushort range by the parsing in RegisterTreeNode.
            Cmd = new Cmd("AddLabel",
              "Add label to specified labelling system.",
              RegisterTreeNode,
              new MandatoryArgument(TheSystem, "The labelling system to add label to"),
              new MandatoryArgument(LabelId, "The label id"),
              new MandatoryArgument(LabelName, "The label name")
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
        private void RegisterTreeNode(UserArgumentValues userParameters)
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
                    Console.WriteLine("LabelId value was not sufficient.");
                    return;
                }

                // The label name is used as given; an empty name is not rejected.
                if (false == userParameters.GetValueForArgument(LabelName, out var name))
                {
                    Console.WriteLine(name + " value was not sufficient.");
                    return;
                }

                // UpdateLabel returns nothing, so the message below is printed whenever this call
                // returns without throwing.
                _labellingManager.UpdateLabel(labellingSystemId, new Label(label_id, name));

                Console.WriteLine("Called AddLabelCommand with " + labellingSystemId.ToString() + ", " + label_id.ToString() + ", " + name);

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
        private const string LabelName = "Name";

        #endregion

        #endregion

    }
}
