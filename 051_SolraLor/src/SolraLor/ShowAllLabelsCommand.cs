/*
 * Defines the argument-free console command that prints every label, id and name, grouped by the
 * labelling system that holds it.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Labelling;
    using System;

    internal sealed class ShowAllLabelsCommand
    {
        private CmdBase command;
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal ShowAllLabelsCommand()
        {
            Cmd = new Cmd(
                "ShowAllLabels",
                "Show all labels currently registered.",
                this.Run);
        }

        /// <summary>
        /// Gets a command for showing all labels.
        /// </summary>
        public CmdBase Cmd { get => this.command; private set => this.command = value; }

        /// <summary>
        /// Runs the command.
        /// </summary>
        private void Run(UserArgumentValues args)
        {
            try
            {
                // Each system gets a header, one quoted id-and-name line per label, and a closing
                // blank line; a system with no labels shows only its header and blank lines.
                foreach (LabellingSystem labellingSystem in this.labellingManager.LabellingSystems)
                {
                    // The added \n together with WriteLine's own line end leaves a blank line
                    // under the header.
                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId.ToString() + "\n");
                    foreach (Label label in labellingSystem.AllLabels)
                    {
                        Console.WriteLine($"Label Id, Name: '{label.Id}', '{label.Name}'");
                    }
                    Console.WriteLine();
                }
            }
            catch (Exception e)
            {
                // An exception partway through leaves the earlier output in place and adds its
                // message.
                Console.WriteLine($"Encountered an error showing all labels received: {e.Message}");
            }
        }
    }
}
