/*
 * Defines the ShowAllLabelAssociations command, which takes no arguments. For every labelling
 * system held by the shared LabellingManager, it prints the system id and then one line per
 * association giving the label id and address. An exception raised while walking the systems is
 * caught and printed, so output already written stays and the remaining systems are skipped.
 */
using PRIRORA.CmdInterp;
using System;

using static PRIRORA.CmdInterp.UserArgumentValues;

using Labelling = PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ComponentInvokerDirectoryManager
    {
        private readonly Labelling.LabellingManager _labellingManager = Labelling.LabellingManager.Instance;

        internal ComponentInvokerDirectoryManager()
        {
            Cmd = new Cmd(
                name: "ShowAllLabelAssociations",
                description: "Show all label associations currently registered.",
                action: HandleShowAllLabelAssociations,
                args: Array.Empty<Argument>());
        } // ComponentInvokerDirectoryManager

        public CmdBase Cmd { get; private set; }

        private void HandleShowAllLabelAssociations(UserArgumentValues args)
        {
            try
            {
                foreach (var labellingSystem in _labellingManager.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  "+ labellingSystem.LabellingSystemId.ToString()+"\n");

                    foreach (var labelAssociation in labellingSystem.AllLabelAssociations)
                    {
                        Console.WriteLine($"Label Id: '{labelAssociation.LabelId.ToString()}', SolraLor Address: '{labelAssociation.Address}'");
                    }

                    // A blank line closes each system's block; a system with no associations still
                    // prints its header and this blank line.
                    Console.WriteLine();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all label associations received: " + e.Message);
            }
        } // HandleShowAllLabelAssociations
    } // ComponentInvokerDirectoryManager
} // SolraLor
