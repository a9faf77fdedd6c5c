/*
 * Exposes a console command that runs the snapshot validator and prints one of two messages
 * depending on the boolean it returns.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;

namespace SolraLor
{
    /// <summary>
    /// Provides a command to run some validation on the register/parameter control values.
    /// </summary>
    internal class BitmapStreamSymbolSite
    {
        public BitmapStreamSymbolSite()
        {
            
        }
        public CmdBase TogglePlugin
        {
            // The getter builds a new command object on every read, with RunSnapshotValidation
            // bound as its handler.
            get { return new Cmd("ValidateSnapshot", "Runs some validation on the current SolraLor snapshot.", RunSnapshotValidation); }
        }
        private void RunSnapshotValidation()
        {
            // Output depends only on the returned flag; no detail about individual errors is
            // printed here.
            if (SnapshotValidator.RunValidation())
            {
                Console.WriteLine("Validation completed successfully.");
            }
            else
            {
                Console.WriteLine("Errors were found in the SolraLor snapshot.");
            }
        }
    }
}
