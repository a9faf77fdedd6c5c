/*
 * Adds a command that lists each global channel subscription held by the client. For each one, it
 * asks the global subscriber whether it is currently subscribed to that channel and prints the
 * answer.
 */
using System;
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;

namespace DanteDotNet.Diagnostics
{
   internal sealed class PrintGlobalSubscriptionsCommand : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
   {
      public PrintGlobalSubscriptionsCommand()
        : base()
      {
      }

      public override CmdBase Cmd { get { return new Cmd("PrintGlobal", "Print global ConMon channel subscriptions.", PrintSubscriptions); } }

      void PrintSubscriptions()
      {
         foreach (var channel in ConMonClient.GlobalChannelSubscriber.AllSubscriptions)
         {
            Console.WriteLine("Channel {0}, Subscribed {1}", channel, ConMonClient.GlobalChannelSubscriber.IsGloballySubscribedToChannel(channel));
         }
      }
   }
}
