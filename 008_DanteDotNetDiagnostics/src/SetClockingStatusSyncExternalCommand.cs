/*
 * Command that asks a known device to turn its clocking "sync external" setting on or off, and
 * prints the handler's result. Execute finds the device, parses the boolean argument and logs the
 * attempt at Information level. It then makes one request to the device's clocking status handler
 * and reports the result as Error or Success with its description.
 */
using DanteFacade;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;


namespace DanteDotNet.Diagnostics {
   /// <summary>
   /// Sets a device's clocking status sync external.
   /// </summary>
   internal sealed class SetClockingStatusSyncExternalCommand : Command {
      private static readonly SeverityTraceSource trace = new SeverityTraceSource( "SetClockingStatusSyncExternalCommand", SourceLevels.Information );

      private static readonly Argument deviceNameArg = new MandatoryArgument( "device name", "Exact name of the device whose clocking status sync external is to be changed." );
      private static readonly Argument syncExternalArg = new MandatoryArgument( "syncExt", "Sync External boolean state that the device is to switch to." );

      public override Cmd Cmd {
         get {
            return new Cmd(
               "SetClockingStatusSyncExternal",
               "Sets the clocking status sync external on a specified device.",
               Execute,
               deviceNameArg, syncExternalArg
            );
         }
      }

      private void Execute( UserArgumentValues args ) {
         RoutingDevice device = GetExistingDeviceFromArg( args );
         if ( device == null )
            return;

         // A value that does not parse as a boolean ends the command after the device lookup, so
         // no request is sent.
         if ( !args.GetBoolValueForArgument( syncExternalArg.Name, out bool syncExternal ) )
            return;

         trace.TraceEvent( TraceEventType.Information, 0, "Attempting to change the clocking status sync external of {0} to {1} via the command line.", device, syncExternal );

         ClockStatusChangeRequestResult result = device.ClockingStatusHandler.RequestClockingControlSetSyncExternal( syncExternal );
         // The result is printed whether or not the request failed; only IsError decides between
         // the Error and Success prefix.
         Console.WriteLine( "{0}: {1}", result.IsError() ? "Error" : "Success", result.ToDescription() );
      }
   }
}
