/*
 * Groups the subscription commands under one command level: global subscribe and unsubscribe, the
 * two print commands, and device subscribe and unsubscribe. Each command object is created once,
 * when the level is constructed, and only its Cmd is added.
 */
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;

namespace DanteDotNet.Diagnostics
{
   internal sealed class SubscriptionsCommandLevel : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
   {
      readonly CmdLevel commandLevel;

      internal SubscriptionsCommandLevel()
      {
         commandLevel = new CmdLevel("SUBscriptions", "Commands that configure subscriptions");
         commandLevel.AddCmd(new ConMonGlobalSubscribeCommand().Cmd);
         commandLevel.AddCmd(new ConMonGlobalUnsubscribeCommand().Cmd);
         commandLevel.AddCmd(new PrintDeviceSubscriptionsCommand().Cmd);
         commandLevel.AddCmd(new PrintGlobalSubscriptionsCommand().Cmd);
         commandLevel.AddCmd(new ConMonDeviceSubscribeCommand().Cmd);
         commandLevel.AddCmd(new ConMonDeviceUnsubscribeCommand().Cmd);
      }

      public override CmdBase Cmd { get { return commandLevel; } }
   }
}
