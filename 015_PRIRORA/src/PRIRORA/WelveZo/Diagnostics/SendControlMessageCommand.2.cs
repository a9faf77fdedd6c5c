/*
 * Defines TXCon, which sends control messages built from canned test arguments for a named
 * operation to a named device. The operation is resolved through GetOperation, its test data
 * through TestOperationArguments, and the messages through MessageComposer, before each message
 * goes to ConMonClient.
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
    internal class SendControlMessageCommand : OperationCommand
    {
        public SendControlMessageCommand()
        {}

        /// <summary>
        /// Both the operation name and the device name are mandatory arguments.
        /// </summary>
        public override CmdBase BuildCmd { get { return new Cmd("TXCon", "Send PRIRORA vendor control message(s)."
                                                                       , SendMessages, MandatoryOperationNameArgument, MandatoryDeviceNameArgument); } }

        private void SendMessages(UserArgumentValues userArguments)
        {
            var operation = GetOperation(userArguments);
            // GetOperation has already reported an unknown name, so nothing more is printed here.
            if (operation == null)
                return;

            var testArguments = TestOperationArguments.GetTestArgs(operation);
            if (testArguments == null)
            {
                Console.WriteLine("No test data defined for {0}", operation.GetType().Name);
                return;
            }

            string destinationDeviceName;
            // The success result is ignored; the argument is declared mandatory when the command
            // is built.
            userArguments.GetValueForArgument(DestinationDeviceNameArgumentName, out destinationDeviceName);

            // The composer receives this command's name as its source label, and each composed
            // message is wrapped in its own TxMessageRequest.
            foreach (var message in MessageComposer.Instance.ComposeMessages(operation, testArguments, "Diagnostics.SendControlMessageCommand", destinationDeviceName))
            {
                ConMonClient.RequestSendControlMessage(new TxMessageRequest(message), false);
            }
        }
    }
}
