/*
 * Defines the ShowAllLabels console command, which takes no arguments. For every labelling system
 * in the shared LabellingManager, it prints the system id and then the id and name of each label
 * that system holds, with a blank line after each system. Exceptions during the walk are caught
 * and printed, so the output may be cut short.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class NodeStream
    {
        #region Public Properties

        public CmdBase Cmd { get; private set; }

        #endregion

        #region Vivacious - Constructor

        internal NodeStream()
        {
            Cmd = new Cmd("ShowAllLabels", "Show all labels currently registered.", ShowAllLabels, new Argument[0]);
        }
        
        #endregion

        #region Private methods

        void ShowAllLabels(UserArgumentValues args)
        {
            try
            {
                // The outer loop variable holds a labelling system, not a label; the inner loop
                // variable is the label itself.
                foreach (LabellingSystem label in m_Labelling.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  " + label.LabellingSystemId.ToString() + "\n");

                    foreach (Label l in label.AllLabels)
                    {
                        Console.WriteLine($"Label Id, Name: '{l.Id}', '{l.Name}'");
                    }

                    Console.WriteLine();
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + exception.Message);
            }
        }
        #endregion

        #region Private Fields

        LabellingManager m_Labelling = LabellingManager.Instance;

        #endregion
    }
}
