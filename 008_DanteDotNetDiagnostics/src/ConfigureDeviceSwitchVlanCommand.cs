/*
 * Command that asks a named, already-known device to switch to one of the SwitchVlanId
 * configurations. Execute looks up the device first, then parses the VLAN id against the enum's
 * names. It logs the attempt and passes the value to the device's switch VLAN handler. Nothing is
 * printed to the console about the outcome.
 */
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;


namespace DanteDotNet.Diagnostics {
   /// <summary>
   /// Sets a device's switch VLAN configuration.
   /// </summary>
   internal sealed class ConfigureDeviceSwitchVlanCommand : Command {
      private static readonly SeverityTraceSource trace = new SeverityTraceSource( "ConfigureDeviceSwitchVlanCommand", SourceLevels.Information );

      private static readonly Argument deviceNameArg = new MandatoryArgument( "device name", "Exact name of the device whose switch VLAN config is to be changed." );
      /// <summary>
      /// The help text lists every SwitchVlanId name, comma-separated, so the accepted values
      /// follow the enum without editing this string.
      /// </summary>
      private static readonly Argument vlanIdArg = new MandatoryArgument( "id", "Switch VLAN config to switch to; options are: {0}.", Enum.GetNames( typeof( SwitchVlanId ) ).AsString( false, false, "," ) );

      public override Cmd Cmd {
         get {
            return new Cmd(
               "CONFIGSWITCHVLAN",
               "Configure switch VLAN at a given device.",
               Execute,
               deviceNameArg, vlanIdArg
            );
         }
      }

      private void Execute( UserArgumentValues args ) {
         RoutingDevice device = GetExistingDeviceFromArg( args );
         if ( device == null )
            return;

         // The id is parsed only after a device was found, so a missing device ends the command
         // before the id is looked at; a value that does not match an enum name stops it here.
         if ( !args.GetEnumValueForArgument<SwitchVlanId>( vlanIdArg.Name, out SwitchVlanId vlanId ) )
            return;

         trace.TraceEvent( TraceEventType.Information, 0, "Attempting to change the switch VLAN config of {0} to {1} via the command line.", device, vlanId );

         device.SwitchVlanConfigHandler.RequestSetSwitchVlanConfig( vlanId );
      }
   }
}
