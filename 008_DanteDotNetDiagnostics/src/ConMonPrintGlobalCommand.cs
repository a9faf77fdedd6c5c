/*
 * Defines the PrintGlobal command. It takes no arguments and writes one console line for each
 * global subscription entry, pairing the channel with whether the global subscriber reports it as
 * subscribed.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.DanteAPI;
using System;
using ConMonCommand = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Command to print global ConMon subscriptions.
    /// </summary>
    internal sealed class ConMonPrintGlobalCommand : ConMonCommand
    {
        public ConMonPrintGlobalCommand()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("PrintGlobal",
                               "Print global ConMon channel subscriptions.",
                               PrintSubscriptions);
            }
        }

        private void PrintSubscriptions()
        {
            // The subscribed state is queried per channel through IsGloballySubscribedToChannel
            // rather than assumed from the list, so the printed flag is whatever that call
            // returns.
            foreach (ChannelType channelType in ConMonClient.GlobalChannelSubscriber
                                                            .AllSubscriptions)
            {
                Console.WriteLine(
                    "Channel {0}, Subscribed {1}",
                    channelType,
                    ConMonClient.GlobalChannelSubscriber.IsGloballySubscribedToChannel(
                        channelType));
            }
        }
    }
}
