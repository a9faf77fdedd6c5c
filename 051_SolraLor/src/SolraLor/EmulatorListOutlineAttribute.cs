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
    internal sealed class EmulatorListOutlineAttribute
    {
        /// <summary>
        /// The LabellingManager instance.
        /// </summary>
        private readonly LabellingManager _labellingManager = LabellingManager.Instance;

        #region Constructors
        /// <summary>
        /// Create a new instance of this command register class.
        /// </summary>
        internal EmulatorListOutlineAttribute()
        {
            Cmd = new Cmd("ShowAllLabelAssociations",
              "Show all label associations currently registered.",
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
                // Each system is printed with its own header even when it has no associations,
                // followed by a blank separator line.
                foreach (var labellingSystem in _labellingManager.LabellingSystems)
                {

                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId.ToString() + "\n");

                    foreach (var labelAssociation in labellingSystem.AllLabelAssociations)
                    {
                        Console.WriteLine(string.Format("Label Id: '{0}', SolraLor Address: '{1}'", labelAssociation.LabelId.ToString(), labelAssociation.Address));
                    }

                    Console.WriteLine();
                }
            }
            catch (Exception e)
            {
                // An exception stops the listing partway through, so output already written stays
                // on the console.
                Console.WriteLine("Encountered an error showing all label associations received: " + e.Message);
            }

        }
        #endregion

    }
}
