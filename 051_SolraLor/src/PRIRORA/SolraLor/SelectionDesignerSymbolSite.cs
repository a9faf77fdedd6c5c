/*
 * Registers the ShowAllLabels command, which takes no arguments. For each labelling system held by
 * the shared LabellingManager, it prints a header with the system id, then every label's id and
 * name, then a blank line.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
{
    internal sealed class SelectionDesignerSymbolSite
    {
        CmdBase _cmd;
        public CmdBase Cmd { get => _cmd; private set => _cmd = value; }
        readonly LabellingManager _manager = LabellingManager.Instance;

        internal SelectionDesignerSymbolSite()
        {
            Cmd = new Cmd("ShowAllLabels", "Show all labels currently registered.", ShowAllLabelsCommand);
        }
        private void ShowAllLabelsCommand(UserArgumentValues arguments)
        {
            try
            {   
                // Any exception raised while enumerating systems or labels is caught below. Output
                // can therefore stop part-way, with an error line added after whatever was already
                // printed.
                foreach(LabellingSystem labellingSystem in _manager.LabellingSystems)
                {
                    Console.WriteLine($"LabellingSystem:  {labellingSystem.LabellingSystemId.ToString()}\n");
                    foreach(Label label in labellingSystem.AllLabels)
                    {
                        Console.WriteLine($"Label Id, Name: '{label.Id}', '{label.Name}'");
                    }
                    Console.WriteLine();
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }

    }
}
