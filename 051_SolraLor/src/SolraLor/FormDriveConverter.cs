/*
 * Provides the argument-less ValidateSnapshot command, which runs SnapshotValidator and prints one
 * line saying whether the current snapshot passed or errors were found.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.CoreComponentsImporter;

namespace SolraLor
{
    internal class FormDriveConverter
    {
        public CmdBase OrderResource
        {
            get
            {
                return new Cmd("ValidateSnapshot", "Runs some validation on the current SolraLor snapshot.", ValidateSnapshot);
            }
        }

        /// <summary>
        /// Only the pass or fail outcome is reported; no details of any errors are printed here.
        /// </summary>
        private void ValidateSnapshot()
        {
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
