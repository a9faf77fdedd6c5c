/*
 * Provides a "ShowAllLabelAssociations" console command. It walks each labelling system held by
 * the labelling manager and prints the system's id, followed by one line per label association
 * giving its label id and address.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;
using System;

namespace PRIRORA.SolraLor
{
    internal sealed class DriveManager
    {
        private CmdBase cmd;
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal DriveManager()
        {
            Cmd = new Cmd("ShowAllLabelAssociations", "Show all label associations currently registered.", ShowAllLabelAssociations);
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        private void ShowAllLabelAssociations(UserArgumentValues args)
        {
            try
            {
                foreach (LabellingSystem labellingSystem in labellingManager.LabellingSystems)
                {
                    // The header ends with "\n" and each system is followed by an empty WriteLine,
                    // which leaves blank lines between systems.
                    Console.WriteLine("LabellingSystem:  "
                        + labellingSystem.LabellingSystemId.ToString() + "\n");

                    foreach (LabelAssociation labelAssociation in labellingSystem.AllLabelAssociations)
                    {
                        Console.WriteLine(string.Format("Label Id: '{0}', SolraLor Address: '{1}'", labelAssociation.LabelId.ToString(), labelAssociation.Address));
                    }

                    Console.WriteLine();
                }
            }
            catch (Exception ex)
            {
                // An exception stops the listing at that point; lines already printed stay on the
                // console.
                Console.WriteLine("Encountered an error showing all label associations received: " + ex.Message);
            }
        }
    }
}
