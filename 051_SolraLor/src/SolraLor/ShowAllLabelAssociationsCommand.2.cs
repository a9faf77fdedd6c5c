/*
 * Prints every label association grouped by labelling system. For each system held by the shared
 * LabellingManager it writes the system ID, then one line per association with its label ID and
 * address, then a blank line. The command object is built once in the constructor and exposed
 * through a property that only this class can set.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ShowAllLabelAssociationsCommand
    {
        /// <summary>
        /// The manager instance is captured once when the command is created, and every later
        /// listing reads from it.
        /// </summary>
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal ShowAllLabelAssociationsCommand()
        {
            Cmd = new Cmd(
                "ShowAllLabelAssociations",
                "Show all label associations currently registered.",
                Execute);
        }

        private CmdBase cmd;

        public CmdBase Cmd
        {
            get { return cmd; }

            private set { cmd = value; }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                foreach (var labellingSystem in labellingManager.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId + "\n");
                    foreach (var labelAssociation in labellingSystem.AllLabelAssociations)
                    {
                        Console.WriteLine(
                            string.Format(
                                "Label Id: '{0}', SolraLor Address: '{1}'",
                                labelAssociation.LabelId,
                                labelAssociation.Address));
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
