/*
 * Exports the TXMon console command, which sends a named operation's canned test data as vendor
 * monitoring messages. It follows the same path as TXCon: find the operation, fetch its test
 * arguments and compose payloads. Here the destination is an optional switch, and whether it was
 * given decides the channel.
 */
using System;
using System.ComponentModel.Composition;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using Command = PRIRORA.WelveZo.Diagnostics.Command;

namespace WelveZo.Diagnostics
{
    [Export(typeof(Command))] internal class SendMonitoringMessageCommand : OperationCommand
    {
        public override CmdBase BuildCmd
        {
            get { return new Cmd("TXMon", "Send PRIRORA vendor monitor message(s).", SendMessages, new Argument[] { MandatoryOperationNameArgument, SwitchedDeviceNameArgument }); }
        }

        private void SendMessages(UserArgumentValues args)
        {
            var operation = FindOperation(args);
            if (operation == null)
            {
                return;
            }

            var testArgs = operation.GetTestArgs();
            if (testArgs == null)
            {
                Console.WriteLine("No test data defined for {0}", operation.GetType().Name);
                return;
            }

            string destination;
            // The return value is ignored; the channel choice below tests destination for null
            // instead.
            args.GetValueForArgument(DestinationDeviceNameArgumentName, out destination);
            // Passes false where TXCon passes true, and composes all payloads before any are sent.
            MessagePayload[] payloads = MessageComposer.Instance.ComposeMessagePayloads(operation, testArgs, false);
            // A named device uses the Status channel. A null destination selects Broadcast, and
            // that null is still passed into each TxMessage.
            DanteFacade.ConMon.ChannelType channelType = destination != null ? DanteFacade.ConMon.ChannelType.Status : DanteFacade.ConMon.ChannelType.Broadcast;
            foreach (MessagePayload payload in payloads)
            {
                ConMonClient.RequestSendMonitoringMessage(new TxMessageRequest(new TxMessage(destination, Constants.PriroraVendorId, payload, "Diagnostics.SendMonitoringMessageCommand")), channelType, false);
            }
        }
    }
}
