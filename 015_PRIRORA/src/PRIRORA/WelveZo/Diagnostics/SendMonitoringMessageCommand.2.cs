/*
 * Defines TXMon, which sends monitoring messages built from an operation's test arguments,
 * following the same lookup steps as TXCon. Unlike TXCon, the device name is a switched argument,
 * and whether a destination name is present decides which channel the messages travel on.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using DanteFacade.ConMon;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;

namespace PRIRORA.WelveZo.Diagnostics
{
    [Export(typeof(Command))]
    internal class SendMonitoringMessageCommand : OperationCommand
    {
        public SendMonitoringMessageCommand()
        {}

        public override CmdBase BuildCmd { get { return new Cmd("TXMon", "Send PRIRORA vendor monitor message(s)."
                                                                       , SendMessages, MandatoryOperationNameArgument, SwitchedDeviceNameArgument); } }

        private void SendMessages(UserArgumentValues userArguments)
        {
            var operation = GetOperation(userArguments);
            if (operation == null)
                return;

            // Operations without defined test data are reported by type name and skipped.
            var testArguments = TestOperationArguments.GetTestArgs(operation);
            if (testArguments == null)
            {
                Console.WriteLine("No test data defined for {0}", operation.GetType().Name);
                return;
            }

            string destinationDeviceName;
            userArguments.GetValueForArgument(DestinationDeviceNameArgumentName, out destinationDeviceName);

            // The destination name is passed to the composer as read, null included.
            var messages = MessageComposer.Instance.ComposeMessages(operation, testArguments, "Diagnostics.SendMonitoringMessageCommand", destinationDeviceName);
            // With a destination name the messages go out on the Rx channel; when the name is null
            // they go on the Cmd channel.
            var channelType = destinationDeviceName != null ? ChannelType.Rx : ChannelType.Cmd;
            foreach (var message in messages)
            {
                // The same channel type is used for every message composed in this call.
                ConMonClient.RequestSendMonitoringMessage(new TxMessageRequest(message), channelType, false);
            }
        }
    }
}
