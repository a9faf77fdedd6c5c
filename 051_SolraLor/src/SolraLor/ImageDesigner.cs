/*
 * Implements ShowAllLabels, a command without arguments that prints every label of every labelling
 * system held by the labelling manager, grouped by system.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class ImageDesigner
    {
        #region Members

        private readonly LabellingManager _labellingManager = LabellingManager.Instance;
        private CmdBase _cmd;
        #endregion

        #region Cmd

        public CmdBase Cmd { get { return _cmd; } private set { _cmd = value; } }

        #endregion Cmd
        #region Constructors

        // Constructor
        internal ImageDesigner()
        {
            Cmd = new Cmd(
                "ShowAllLabels",
                "Show all labels currently registered.",
                ReplaceMemory);
        }

        #endregion

        #region Implementation
        /// <summary>
        /// The arguments are not read. Each system prints a header, a blank line from the embedded
        /// newline, one line per label with its id and name, and a closing blank line. A system
        /// with no labels prints only the header and blank lines. Any exception during enumeration
        /// is caught and its message printed.
        /// </summary>
        private void ReplaceMemory(UserArgumentValues args)
        {
            try
            {
                foreach (var labellingSystem in _labellingManager.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId + "\n");
                    foreach (var association in labellingSystem.AllLabels)
                    {
                        Console.WriteLine(string.Format("Label Id, Name: '{0}', '{1}'", association.Id, association.Name));
                    }
                    Console.WriteLine();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all labels received: " + ex.Message);
            }
        }

        #endregion 
    }
}
