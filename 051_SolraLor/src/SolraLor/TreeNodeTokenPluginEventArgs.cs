/*
 * Provides the ShowAllLabels command, which prints every label id and name in each labelling
 * system of the shared labelling manager. Execute takes no arguments and writes one block per
 * system.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class TreeNodeTokenPluginEventArgs
    {
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private CmdBase cmd;

        internal TreeNodeTokenPluginEventArgs()
        {
            Cmd = new Cmd("ShowAllLabels", "Show all labels currently registered.",
                Execute);
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }
        
        /// <summary>
        /// The command has no arguments, so the values passed in go unused.
        /// </summary>
        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                // Systems print in the order the manager yields them, and a system with no labels
                // still shows its header and a blank line.
                foreach (var labellingSystem in labellingManager.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId.ToString() + "\n");
                    foreach (var label in labellingSystem.AllLabels)
                    {
                        Console.WriteLine($"Label Id, Name: '{label.Id}', '{label.Name}'");
                    }

                    Console.WriteLine();
                }
            }
            catch (Exception e)
            {
                // A failure partway through leaves earlier blocks printed and adds the error
                // message.
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        }
    }
}
