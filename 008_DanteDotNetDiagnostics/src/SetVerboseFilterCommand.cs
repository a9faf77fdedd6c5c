/*
 * Command that turns on verbose request tracing for routing devices whose names contain a given
 * partial string, by passing that string to Device.SetVerboseTraceFilter.
 */
using DanteFacade;
using DanteFacade.Routing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using System;


namespace DanteDotNet.Diagnostics {
   /// <summary>
   /// Set request handling tracing to verbose for all devices.
   /// </summary>
   internal sealed class SetVerboseFilterCommand : Command {
      private static readonly Argument nameFilterArg = new OptionalArgument( "name", "Partial name filter." );

      public override Cmd Cmd {
         get {
            return new Cmd(
               "SetVerboseFilter",
               "Sets the trace source to verbose for devices whose names partially match the supplied string.",
               Execute,
               nameFilterArg
            );
         }
      }

      private void Execute( UserArgumentValues args ) {
         // The name is optional; when it is left out, nothing is printed and SetVerboseTraceFilter
         // is not called.
         if ( args.GetValueForArgument( nameFilterArg.Name, out string nameFilter ) ) {
            Console.WriteLine( "Setting routing device trace filter to : {0}.", nameFilter );
            Device.SetVerboseTraceFilter( nameFilter );
         }
      }
   }
}
