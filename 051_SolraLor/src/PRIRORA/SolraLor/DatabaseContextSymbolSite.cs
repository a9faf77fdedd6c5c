/*
 * Registers the ShowAllLabelAssociations command, which takes no arguments. It walks every
 * labelling system held by the shared LabellingManager and prints each label association as a
 * label id and address pair, with a blank line after each system.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace PRIRORA.SolraLor
{
    internal sealed class DatabaseContextSymbolSite
    {
        CmdBase _cmd;
        public CmdBase Cmd { get => _cmd; private set => _cmd = value; }
        readonly LabellingManager _manager = LabellingManager.Instance;

        internal DatabaseContextSymbolSite()
        {
            Cmd = new Cmd("ShowAllLabelAssociations", "Show all label associations currently registered.", ShowAllLabelAssociationsCommand);
        }
        private void ShowAllLabelAssociationsCommand(UserArgumentValues arguments)
        {
            try
            {   
                // A system with no associations still prints its header and the blank separator
                // line. Any exception during enumeration is caught below and printed rather than
                // passed to the interpreter.
                foreach(LabellingSystem labellingSystem in _manager.LabellingSystems)
                {
                    Console.WriteLine($"LabellingSystem:  {labellingSystem.LabellingSystemId.ToString()}\n");
                    foreach(LabelAssociation association in labellingSystem.AllLabelAssociations)
                    {
                        Console.WriteLine($"Label Id: '{association.LabelId.ToString()}', SolraLor Address: '{association.Address}'");
                    }
                    Console.WriteLine();
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("Encountered an error showing all label associations received: " + ex.Message);
            }
        }

    }
}
