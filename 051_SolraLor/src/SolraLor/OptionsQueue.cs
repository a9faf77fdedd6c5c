/*
 * Provides a "ShowAllLabels" command that takes no arguments, walks every labelling system held by
 * the shared LabellingManager, and prints each label's id and name under a header for its system.
 */
using System;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;


namespace SolraLor
{
    /// <summary>
    /// Shows registered labels from all 'labelling systems'!
    /// </summary>
    internal sealed class OptionsQueue
    {
        private CmdBase cmd;

        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal OptionsQueue()
        {
            this.Cmd = new Cmd("ShowAllLabels", "Show all labels currently registered.", this.ShowAllLabels);
        }

        public CmdBase Cmd { get => this.cmd; private set => this.cmd = value; }

        private void ShowAllLabels(UserArgumentValues args)
        {
            try
            {
                
                // A system with no labels still prints its header. The embedded "\n" plus
                // WriteLine leaves a blank line after each header.
                foreach (LabellingSystem labellingSystem in this.labellingManager.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId + "\n");

                    foreach (Label label in labellingSystem.AllLabels)
                    {
                        Console.WriteLine($"Label Id, Name: '{label.Id}', '{label.Name}'");
                    }
                    // A blank line separates one system's labels from the next header.
                    Console.WriteLine();
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + exc.Message);
            }
        }
    }
}
