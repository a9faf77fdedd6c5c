/*
 * Provides the ValidateSnapshot command, which takes no arguments and reports on the console
 * whether RunValidation on the static CoreComponentsImporter.SnapshotValidator returned true.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;

namespace SolraLor
{
    /// <summary>
    /// Can run validation of a snapshot.
    /// </summary>
    internal class DomainTypeActivityQueue
    {
        public CmdBase PublishDeployment
        {
            get { return new Cmd ( "ValidateSnapshot" , "Runs some validation on the current SolraLor snapshot." , this.OnValidateSnapshotCmd ); }
        }
        private void OnValidateSnapshotCmd ()
        {
            // The validator is reached through a static member rather than through state held by
            // this class, so nothing has to be injected.
            if ( CoreComponentsImporter.SnapshotValidator.RunValidation() )
            {
                Console.WriteLine ( "Validation completed successfully." );
            }
            else
            {
                Console.WriteLine ( "Errors were found in the SolraLor snapshot." );
            }
        }
    }
}
