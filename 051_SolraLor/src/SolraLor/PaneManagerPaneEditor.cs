/*
 * Provides the ShowAllLabelAssociations command, which lists, for every labelling system in the
 * shared LabellingManager, the label id and SolraLor address of each registered association, one
 * system block at a time with a blank line after each.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class PaneManagerPaneEditor
    {
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal PaneManagerPaneEditor() {
            Cmd = new Cmd("ShowAllLabelAssociations", "Show all label associations currently registered.", Execute);
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        private void Execute( UserArgumentValues args ) {
            try {
                foreach (LabellingSystem labellingSystem in labellingManager.LabellingSystems) {
                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId.ToString() + "\n");

                    foreach (LabelAssociation label in labellingSystem.AllLabelAssociations)
                        Console.WriteLine($"Label Id: \'{label.LabelId.ToString()}\', SolraLor Address: \'{label.Address}\'");

                    Console.WriteLine();
                }
            }
            catch ( Exception e ) {
                // An exception part way through leaves the earlier lines printed and reports only
                // the exception message.
                Console.WriteLine("Encountered an error showing all label associations received: " + e.Message);
            }
        }

        private CmdBase cmd;

    }
}
