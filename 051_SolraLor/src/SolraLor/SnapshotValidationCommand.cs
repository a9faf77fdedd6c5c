/*
 * Exported through MEF as a SnapshottingCommand, this offers "ValidateSnapshot", which takes no
 * arguments and runs SnapshotValidator.RunValidation on the current snapshot. It prints a success
 * line when that returns true and an error line otherwise.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Snapshotting;
using static PRIRORA.SolraLor.CoreComponentsImporter;

namespace SolraLor
{
   [Export(typeof(SnapshottingCommand))]
   internal class SnapshotValidationCommand : SnapshottingCommand
   {

      public override CmdBase Cmd
      {
         get
         {
            return new Cmd(
               "ValidateSnapshot",
               "Runs some validation on the current SolraLor snapshot.",
               // ReSharper disable once ConvertClosureToMethodGroup
               () => OnValidate()
            );
         }
      }

      private void OnValidate()
      {
         // Only the boolean outcome is reported; no detail about the errors is printed here.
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
