using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.CoreComponentsImporter;

namespace SolraLor
{
   /// <summary>
   /// Console command that runs snapshot validation and prints whether it passed.
   /// </summary>
   internal class SnapshotValidationCommand
   {

      public CmdBase Command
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
         // Only the pass or fail outcome is printed here; no details of the errors are shown.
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
