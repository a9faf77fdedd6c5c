/*
 * Exports the TXCon console command, which sends a named operation's canned test data to a named
 * device as vendor control messages. It resolves the operation with FindOperation and takes its
 * arguments from GetTestArgs. MessageComposer turns them into payloads, and one ConMon
 * control-message request is issued per payload.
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
    [Export(typeof(Command))] internal class SendControlMessageCommand : OperationCommand
    {
        public override CmdBase BuildCmd
        {
            get { return new Cmd("TXCon", "Send PRIRORA vendor control message(s).", SendMessages, new Argument[] { MandatoryOperationNameArgument, MandatoryDeviceNameArgument }); }
        }

        private void SendMessages(UserArgumentValues args)
        {
            var operation = FindOperation(args);
            if (operation == null)
            {
                return;
            }

            // An operation with no entry in TestOperationArguments gets null here and is reported
            // rather than sent.
            var testArgs = operation.GetTestArgs();
            if (testArgs == null)
            {
                Console.WriteLine("No test data defined for {0}", operation.GetType().Name);
                return;
            }

            string destination;
            // The return value is ignored because the destination argument is mandatory for this
            // command.
            args.GetValueForArgument(DestinationDeviceNameArgumentName, out destination);
            // Passes true where TXMon passes false. Each composed payload goes out as its own
            // request, tagged with this command's name as the source.
            foreach (MessagePayload payload in MessageComposer.Instance.ComposeMessagePayloads(operation, testArgs, true))
            {
                ConMonClient.RequestSendControlMessage(new TxMessageRequest(new TxMessage(destination, Constants.PriroraVendorId, payload, "Diagnostics.SendControlMessageCommand")), false);
            }
        }
    }
}
