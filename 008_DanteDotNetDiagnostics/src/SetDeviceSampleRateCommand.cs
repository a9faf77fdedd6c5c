/*
 * Command that asks a known device to change its sample rate and prints the outcome. Execute finds
 * the device, parses the rate as an unsigned integer and logs the attempt at Information level. It
 * then sends one request to the device's sample rate handler and reports the result as Error or
 * Success with its description.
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
   /// Sets the sample rate on a specified device.
   /// </summary>
   internal sealed class SetDeviceSampleRateCommand : Command {
      private static readonly SeverityTraceSource trace = new SeverityTraceSource( "SetDeviceSampleRateCommand", SourceLevels.Information );

      private static readonly Argument deviceNameArg = new MandatoryArgument( "device name", "Exact name of the device whose sample rate is to be changed." );
      private static readonly Argument sampleRateArg = new MandatoryArgument( "rate", "Sample rate, in Hz, that the device is to switch to." );

      public override Cmd Cmd {
         get {
            return new Cmd(
               "SETSAMPLERATE",
               "Sets the sample rate on a specified device.",
               Execute,
               deviceNameArg, sampleRateArg
            );
         }
      }

      private void Execute( UserArgumentValues args ) {
         RoutingDevice device = GetExistingDeviceFromArg( args );
         if ( device == null )
            return;

         // The rate must parse as an unsigned 32-bit number of Hz, for example 48000; whether the
         // device accepts that rate is left to the handler.
         if ( !args.GetUInt32ValueForArgument( sampleRateArg.Name, out uint sampleRate ) )
            return;

         trace.TraceEvent( TraceEventType.Information, 0, "Attempting to change the sample rate of {0} to {1} via the command line.", device, sampleRate );

         SampleRateChangeRequestResult result = device.SampleRateHandler.RequestSetSampleRate( sampleRate );
         // IsError alone chooses the prefix, and the description is always printed.
         Console.WriteLine( "{0}: {1}", result.IsError() ? "Error" : "Success", result.ToDescription() );
      }
   }
}
