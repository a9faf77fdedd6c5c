/*
 * Provides the ShowAllLabels console command. It walks every labelling system in the
 * LabellingManager singleton and prints the system id followed by each label's id and name. The
 * command takes no arguments and writes an empty line after each system. Any exception during
 * enumeration is caught and printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    sealed class DomainScopeEditorSerializer
    {
        internal DomainScopeEditorSerializer()
        {
            Cmd = new Cmd(
                "ShowAllLabels",
                "Show all labels currently registered.",
                OnShowAllLabels);
        }

        LabellingManager labellingManager = LabellingManager.Instance;

        public CmdBase Cmd { get => cmd; private set => cmd = value; }

        private CmdBase cmd;

        private void OnShowAllLabels(UserArgumentValues args)
        {
            try
            {
                foreach (LabellingSystem item in labellingManager.LabellingSystems)
                {
                    // The embedded newline plus WriteLine's own line break leaves a blank line
                    // between the system header and its labels.
                    Console.WriteLine("LabellingSystem:  " + item.LabellingSystemId.ToString() + "\n");
                    foreach(Label label in item.AllLabels)
                    {
                        Console.WriteLine($"Label Id, Name: '{label.Id}', '{label.Name}'");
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
