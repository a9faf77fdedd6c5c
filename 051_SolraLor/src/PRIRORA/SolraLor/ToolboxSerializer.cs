/*
 * Provides a "ShowAllLabels" console command. For each labelling system in the labelling manager,
 * it prints the system id, then the id and name of every registered label, then a blank line.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;
using System;

namespace PRIRORA.SolraLor
{
    internal sealed class ToolboxSerializer
    {
        private CmdBase cmd;
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal ToolboxSerializer()
        {
            Cmd = new Cmd("ShowAllLabels", "Show all labels currently registered.", ShowAllLabels);
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        private void ShowAllLabels(UserArgumentValues args)
        {
            try
            {
                foreach (LabellingSystem labellingSystem in labellingManager.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  "
                        + labellingSystem.LabellingSystemId.ToString() + "\n");

                    // A system with no labels prints only its header and the blank separator line.
                    foreach (Label label in labellingSystem.AllLabels)
                    {
                        Console.WriteLine(string.Format("Label Id, Name: '{0}', '{1}'", label.Id, label.Name));
                    }

                    Console.WriteLine();
                }
            }
            catch (Exception ex)
            {
                // An exception ends the listing; anything already written stays on the console.
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }
    }
}
