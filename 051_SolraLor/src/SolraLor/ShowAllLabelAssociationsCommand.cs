/*
 * Defines the argument-free console command that prints every label association, grouped under the
 * labelling system that holds it.
 */
namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Labelling;
    using System;

    internal sealed class ShowAllLabelAssociationsCommand
    {
        private CmdBase command;
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal ShowAllLabelAssociationsCommand()
        {
            // No arguments are declared, so Run ignores the args it receives.
            Cmd = new Cmd(
                "ShowAllLabelAssociations",
                "Show all label associations currently registered.",
                this.Run);
        }

        /// <summary>
        /// Gets a command for showing all label associations.
        /// </summary>
        public CmdBase Cmd { get => this.command; private set => this.command = value; }

        /// <summary>
        /// Runs the command.
        /// </summary>
        private void Run(UserArgumentValues args)
        {
            try
            {
                // Systems are printed in the order LabellingSystems enumerates them; each gets a
                // header, one line per association, then a blank line.
                foreach (LabellingSystem labellingSystem in this.labellingManager.LabellingSystems)
                {
                    // The added \n together with WriteLine's own line end leaves a blank line
                    // under the header.
                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId.ToString() + "\n");
                    foreach (LabelAssociation labelAssociation in labellingSystem.AllLabelAssociations)
                    {
                        Console.WriteLine($"Label Id: '{labelAssociation.LabelId.ToString()}', SolraLor Address: '{labelAssociation.Address}'");
                    }
                    Console.WriteLine();
                }
            }
            catch (Exception e)
            {
                // An exception during enumeration is reported by message; lines already printed
                // stay on the console.
                Console.WriteLine($"Encountered an error showing all label associations received: {e.Message}");
            }
        }
    }
}
