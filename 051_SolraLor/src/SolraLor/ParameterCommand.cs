/*
 * Builds the "Parameter" console command, which looks up one parameter by its runtime UID and
 * prints it through a ParametersPrinter. It prints a summary by default, or verbose output with
 * the -v switch, and the NetManager given at construction is handed to each printer.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics.Parameters;
using PRIRORA.SolraLor.Parameters;

namespace SolraLor
{
   internal sealed class ParameterCommand
   {
      private const string UidArgument = "uid";
      private const string VerboseArgument = "verbose";
      private readonly NetManager netManager;

      internal ParameterCommand(NetManager netManager)
      {
         this.netManager = netManager;
      }

      public CmdBase Command
      {
         get
         {
            return new Cmd(
               "Parameter",
               "Displays information about parameters.",
               // ReSharper disable once ConvertClosureToMethodGroup
               x => OnParameter(x),
               new MandatoryArgument(UidArgument, "Parameter UID to find."),
               new SwitchArgument('v', VerboseArgument, "Print verbose information instead of a summary."));
         }
      }

      private void OnParameter(UserArgumentValues arguments)
      {
         uint uid;
         // If the uid value cannot be read as a UInt32, the handler returns without printing
         // anything of its own.
         if (!arguments.GetUInt32ValueForArgument(UidArgument, out uid))
            return;
         
         Parameter parameter = Parameter.LookupByRuntimeUId(uid);
         if (parameter == null)
         {
            Console.WriteLine("No parameter associated with UID {0}.", uid);
            return;
         }

         bool verbose = arguments.ArgumentIsPresent(VerboseArgument);
         // A new printer is made for each call and disposed by the using block once the
         // single-element array has been printed.
         using (ParametersPrinter parametersPrinter = new ParametersPrinter(netManager))
         {
            parametersPrinter.Print(new[] { parameter }, verbose);
         }
      }
   }
}
