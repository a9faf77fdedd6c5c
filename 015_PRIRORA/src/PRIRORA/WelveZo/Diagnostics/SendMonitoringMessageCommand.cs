/*
 * Console command like the control-message one, except that it composes monitoring messages and
 * sends them on a monitoring channel chosen by whether a device name was given.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.WelveZo.Implementation.Messaging;
using System;
using System.ComponentModel.Composition;

namespace PRIRORA.WelveZo.Diagnostics
{
    [Export(typeof(Command))]
    class SendMonitoringMessageCommand : OperationCommand
    {
        public override CmdBase BuildCmd
        {
            get { return new Cmd("TXMon", "Send PRIRORA vendor monitor message(s).", SendMessages, MandatoryOperationNameArgument, SwitchedDeviceNameArgument); }
        }

        private void SendMessages(UserArgumentValues arguments)
        {
            var op = GetOperation(arguments);
            if (op == null) return;
            var args = TestOperationArguments.GetTestArgs(op);
            if (args == null)
            {
                Console.WriteLine("No test data defined for {0}", op.GetType().Name);
                return;
            }
            string device;
            arguments.GetValueForArgument(DestinationDeviceNameArgumentName, out device);
            // Only the false flag and the source label differ from the composition call in the
            // control command.
            var messages = MessageComposer.Instance.ComposeMessages(op, args, "Diagnostics.SendMonitoringMessageCommand", false, device);

            // A non-null device sends the messages on the unknown-device monitoring channel, and a
            // null device falls back to broadcast monitoring. The whole batch uses this one
            // channel.
            ChannelType channel = device != null ? ChannelType.UNKNOWN_DEVICE_MONITORING : ChannelType.BROADCAST_MONITORING;
            foreach (var msg in messages)
            {
                ConMonClient.RequestSendMonitoringMessage(new TxMessageRequest(msg), channel, false);
            }
        }
    }
}
