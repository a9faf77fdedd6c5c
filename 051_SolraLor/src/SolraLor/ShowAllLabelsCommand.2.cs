/*
 * Prints every registered label grouped by labelling system, in the same layout as the association
 * listing: a header naming the system, one line per label with its ID and name, and a blank
 * separator line. The Cmd object is created once in the constructor, and Execute ignores its
 * arguments.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ShowAllLabelsCommand
    {
        private readonly LabellingManager labellingManager = LabellingManager.Instance;

        internal ShowAllLabelsCommand()
        {
            Cmd = new Cmd(
                "ShowAllLabels",
                "Show all labels currently registered.",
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
                    // The header string already ends in a newline, so WriteLine leaves a blank
                    // line between the header and the first label.
                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId + "\n");
                    foreach (var label in labellingSystem.AllLabels)
                    {
                        Console.WriteLine(string.Format("Label Id, Name: '{0}', '{1}'", label.Id, label.Name));
                    }

                    Console.WriteLine();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }
    }
}
