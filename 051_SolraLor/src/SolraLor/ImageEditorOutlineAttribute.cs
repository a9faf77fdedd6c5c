using System;
using System.Runtime.Serialization.Json;
using PRIRORA.SolraLor;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    /// <summary>
    /// A class to register SolraLor commands.
    /// </summary>
    internal sealed class ImageEditorOutlineAttribute
    {
        /// <summary>
        /// The LabellingManager instance.
        /// </summary>
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;

        #region Constructors
        /// <summary>
        /// Create a new instance of this command register class.
        /// </summary>
        internal ImageEditorOutlineAttribute()
        {
            Cmd = new Cmd("ShowAllLabels",
              "Show all labels currently registered.",
              ShowNetwork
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
        private void ShowNetwork(UserArgumentValues userParameters)
        {
            try
            {
                // Every labelling system is listed, including those with no labels, each followed
                // by a blank line.
                foreach (var labellingSystem in _labellingManager.LabellingSystems)
                {

                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId.ToString() + "\n");

                    foreach (var label in labellingSystem.AllLabels)
                    {
                        Console.WriteLine(string.Format("Label Id, Name: '{0}', '{1}'", label.Id, label.Name));
                    }

                    Console.WriteLine();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }

        }
        #endregion

    }
}
