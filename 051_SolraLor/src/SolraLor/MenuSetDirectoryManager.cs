/*
 * Defines the ShowAllLabels command, which takes no arguments. For each labelling system in the
 * shared LabellingManager, it prints the system id, then one line per label with its id and name,
 * and ends each block with a blank line. An exception raised while listing is caught and printed,
 * which stops the listing at that point.
 */
using PRIRORA.CmdInterp;
using System;

using static PRIRORA.CmdInterp.UserArgumentValues;
using static PRIRORA.UtilsLib.PriroraAssert;

using Labelling = PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class MenuSetDirectoryManager
    {
        private readonly Labelling.LabellingManager _labellingManager = Labelling.LabellingManager.Instance;

        internal MenuSetDirectoryManager()
        {
            Cmd = new Cmd(
                name: "ShowAllLabels",
                description: "Show all labels currently registered.",
                action: HandleShowAllLabels,
                args: Array.Empty<Argument>());
        } // MenuSetDirectoryManager

        public CmdBase Cmd { get; private set; }

        private void HandleShowAllLabels(UserArgumentValues args)
        {
            try
            {
                foreach (var labellingSystem in _labellingManager.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  "+ labellingSystem.LabellingSystemId.ToString()+"\n");

                    foreach (Labelling.Label label in labellingSystem.AllLabels)
                    {
                        // A label with id 3 and name Exit prints as: Label Id, Name: '3', 'Exit'.
                        Console.WriteLine($"Label Id, Name: '{label.Id}', '{label.Name}'");
                    }
                    Console.WriteLine();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + e.Message);
            }
        } // HandleShowAllLabels
    } // MenuSetDirectoryManager
} // SolraLor
