/*
 * Provides the ShowAllLabelAssociations command, which lists every label association in every
 * labelling system of the shared labelling manager. Execute ignores its arguments and prints one
 * block per system, with one line for each association giving its label id and address.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ConfigManagerPluginEventArgs
    {
        private readonly LabellingManager labellingManager = LabellingManager.Instance;
        private CmdBase cmd;

        internal ConfigManagerPluginEventArgs()
        {
            Cmd = new Cmd
            (
                "ShowAllLabelAssociations", "Show all label associations currently registered.",
                Execute
            );
        }

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        /// <summary>
        /// The command declares no arguments, so the argument values are never read.
        /// </summary>
        private void Execute(UserArgumentValues arguments)
        {
            try
            {
                // Iteration order follows whatever the manager's LabellingSystems sequence yields;
                // a system with no associations still prints its header.
                foreach (var labellingSystem in labellingManager.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId.ToString() + "\n");
                    foreach (var labelAssociation in labellingSystem.AllLabelAssociations)
                    {
                        Console.WriteLine(
                            $"Label Id: '{labelAssociation.LabelId.ToString()}', SolraLor Address: '{labelAssociation.Address}'");
                    }

                    // Writes a blank line after each system's block so that consecutive systems
                    // are separated.
                    Console.WriteLine();
                }
            }
            catch (Exception exception)
            {
                // An exception while enumerating stops the listing partway, and the output printed
                // so far stays on the console.
                Console.WriteLine(
                    "Encountered an error showing all label associations received: " + exception.Message);
            }
        }
    }
}
