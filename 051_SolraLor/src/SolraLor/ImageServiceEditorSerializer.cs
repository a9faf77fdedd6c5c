/*
 * Provides the ShowAllLabelAssociations console command. For each labelling system in the
 * LabellingManager singleton, it lists every association as a label id and the SolraLor Address it
 * is bound to. It takes no arguments. Output is grouped per system with a blank line after each
 * group, and exceptions are caught and printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    sealed class ImageServiceEditorSerializer
    {
        internal ImageServiceEditorSerializer()
        {
            Cmd = new Cmd(
                "ShowAllLabelAssociations",
                "Show all label associations currently registered.",
                OnShowAllLabelAssociations);
        }

        LabellingManager labellingManager = LabellingManager.Instance;

        public CmdBase Cmd { get => cmd; private set => cmd = value; }

        private CmdBase cmd;

        private void OnShowAllLabelAssociations(UserArgumentValues args)
        {
            try
            {
                foreach (LabellingSystem item in labellingManager.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  " + item.LabellingSystemId.ToString() + "\n");
                    foreach(LabelAssociation labelAssociation in item.AllLabelAssociations)
                    {
                        // Each association gets one line. A system with no associations prints
                        // only its header and blank lines.
                        Console.WriteLine($"Label Id: '{labelAssociation.LabelId.ToString()}', SolraLor Address: '{labelAssociation.Address}'");
                    }
                    Console.WriteLine();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all label associations received: " + ex.Message);
            }
        }
    }
}
