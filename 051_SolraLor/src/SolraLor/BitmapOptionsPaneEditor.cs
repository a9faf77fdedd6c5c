/*
 * Provides the ShowAllLabels command, which walks every labelling system held by the shared
 * LabellingManager instance and prints each system's id, then the id and name of each label in it,
 * with a blank line after each system. The command is built once in the constructor and exposed
 * through Cmd.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class BitmapOptionsPaneEditor
    {
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal BitmapOptionsPaneEditor() {
            Cmd = new Cmd("ShowAllLabels", "Show all labels currently registered.", Execute);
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

                    foreach (Label label in labellingSystem.AllLabels)
                        Console.WriteLine($"Label Id, Name: \'{label.Id.ToString()}\', \'{label.Name}\'");

                    Console.WriteLine();
                }
            }
            catch ( Exception e ) {
                // An exception part way through ends the listing; lines already printed stay, and
                // only the exception message is added.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }

        private CmdBase cmd;
    }
}
