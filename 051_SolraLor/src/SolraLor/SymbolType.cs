/*
 * Implements ShowAllLabelAssociations, an argument-free command that prints every association
 * between a label id and an address for each labelling system in the labelling manager.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Labelling;

namespace SolraLor
{
    internal sealed class SymbolType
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
        internal SymbolType()
        {
            Cmd = new Cmd(
                "ShowAllLabelAssociations",
                "Show all label associations currently registered.",
                ReplaceMemory);
        }

        #endregion

        #region Implementation
        /// <summary>
        /// The arguments are ignored. Each system prints a header followed by a blank line, one
        /// line per association, then another blank line. A system with no associations shows only
        /// its header and blank lines. An exception thrown while enumerating is caught and only its
        /// message is printed.
        /// </summary>
        private void ReplaceMemory(UserArgumentValues args)
        {
            try
            {
                foreach (var labellingSystem in _labellingManager.LabellingSystems)
                {
                    Console.WriteLine("LabellingSystem:  " + labellingSystem.LabellingSystemId + "\n");
                    foreach (var association in labellingSystem.AllLabelAssociations)
                    {
                        Console.WriteLine(string.Format("Label Id: '{0}', SolraLor Address: '{1}'", association.LabelId, association.Address));
                    }
                    Console.WriteLine();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error showing all label associations received: " + ex.Message);
            }
        }

        #endregion 
    }
}
