/*
 * Provides a "ShowAllLabelAssociations" command that takes no arguments, walks every labelling
 * system in the shared LabellingManager, and prints each association's label id and address under
 * a header for its system.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    /// <summary>
    /// Shows registered label associations by solralor address from all 'labelling systems'.
    /// </summary>
    internal sealed class VectorEventArgs
    {
        private CmdBase cmd;

        /// <summary>
        /// Holds the LabellingManager singleton, shared with the other label commands.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        
        internal VectorEventArgs()
        {
            this.Cmd = new Cmd("ShowAllLabelAssociations", "Show all label associations currently registered.", this.ShowAllLabelAssociations);
        }

        public CmdBase Cmd { get => this.cmd; private set => this.cmd = value; }

        private void ShowAllLabelAssociations(UserArgumentValues args)
        {
            try
            {

                foreach (LabellingSystem labellingSystem in this.labellingManager.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId + "\n");

                    // A system with no associations still prints its header followed by blank
                    // lines.
                    foreach (LabelAssociation labelAssociation in labellingSystem.AllLabelAssociations)
                    {
                        Console.WriteLine($"Label Id: '{labelAssociation.LabelId}', SolraLor Address: '{labelAssociation.Address}'");
                    }
                    // A blank line separates one system's associations from the next header.
                    Console.WriteLine();
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine("Encountered an error showing all label associations received: " + exc.Message);
            }


        }
    }
}
