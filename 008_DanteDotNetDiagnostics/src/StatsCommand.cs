/*
 * Command that prints the routing request statistics of one named device by calling its Stats
 * method.
 */
using DanteFacade;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;


namespace DanteDotNet.Diagnostics {
   /// <summary>
   /// Shows routing request statistics of a device.
   /// </summary>
   internal sealed class StatsCommand : Command {
      public override Cmd Cmd {
         get {
            return new Cmd(
               "STats",
               "routing request stats",
               Execute,
               CommonDiagnostics.MandatoryDeviceNameArg
            );
         }
      }

      private void Execute( UserArgumentValues args ) {
         // When no existing device matches, the null-conditional call skips Stats and the command
         // ends silently.
         GetExistingDeviceFromArg( args )?.Stats();
      }
   }
}
