/*
 * Console command that resolves the named operation, takes its predefined test arguments, composes
 * vendor control messages for the given device and passes each one to the ConMon client to send.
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
    class SendControlMessageCommand : OperationCommand
    {
        public override CmdBase BuildCmd
        {
            get { return new Cmd("TXCon", "Send PRIRORA vendor control message(s).", SendMessages, MandatoryOperationNameArgument, MandatoryDeviceNameArgument); }
        }

        private void SendMessages(UserArgumentValues arguments)
        {
            var op = GetOperation(arguments);
            // A null operation means the name was missing or unmatched, and GetOperation has
            // already printed any message.
            if (op == null) return;
            var args = TestOperationArguments.GetTestArgs(op);
            if (args == null)
            {
                Console.WriteLine("No test data defined for {0}", op.GetType().Name);
                return;
            }
            string device;
            arguments.GetValueForArgument(DestinationDeviceNameArgumentName, out device);
            // The true flag is what sets this call apart from the monitoring command, which passes
            // false to the same composer.
            var messages = MessageComposer.Instance.ComposeMessages(op, args, "Diagnostics.SendControlMessageCommand", true, device);
            foreach (var msg in messages)
            {
                ConMonClient.RequestSendControlMessage(new TxMessageRequest(msg), false);
            }
        }
    }
}
