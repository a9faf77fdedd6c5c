/*
 * Adds the broadcast send command, which passes any optional user data to the shared
 * SendMonitoringMessage helper with the Broadcast channel type. Sending, printing and response
 * logging are done by the base class.
 */
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;
using DanteFacade.ConMon;

namespace DanteDotNet.Diagnostics
{
   internal class ConMonSendBroadcastCommand : SendMonitoringMessageCommand
   {
      public ConMonSendBroadcastCommand()
        : base()
      {
      }

      public override CmdBase Cmd
      {
         get { return new Cmd("BROADcast", "Send a broadcast message using PRIRORA vendor ID, optionally with data.", SendBroadcast, OptionalDataArgument); }
      }

      void SendBroadcast(UserArgumentValues args)
      {
         SendMonitoringMessage(ChannelType.Broadcast, ExtractOptionalData(args));
      }
   }
}
