/*
 * Builds the "ValidateSnapshot" console command, which takes no arguments. It runs the snapshot
 * validator and prints a success or error line depending on the boolean result.
 */
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;
using System;
using Cmd = PRIRORA.CmdInterp.Cmd;
using CmdBase = PRIRORA.CmdInterp.CmdBase;
using UserArgumentValues = PRIRORA.CmdInterp.UserArgumentValues;

namespace SolraLor
{
    class TemplateEventArgsPluginEventArgs
    {
        public TemplateEventArgsPluginEventArgs() { }

        public CmdBase UncheckDockingPane
        {
            get
            {
                return new Cmd("ValidateSnapshot",
                               "Runs some validation on the current SolraLor snapshot.",
                               DeleteImage);
            }
        }

        /// <summary>
        /// Any details about individual errors come from the validator itself; this handler only
        /// reports the overall result.
        /// </summary>
        private void DeleteImage()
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
