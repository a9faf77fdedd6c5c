/*
 * Defines the TXCon command. It resolves an operation by name, fetches that operation's test
 * arguments and composes messages for the named destination. It then sends each message as a
 * control message through the ConMon client. MEF exports it as a CommandProvider so
 * VendorCommandLevel collects it.
 */
namespace WelveZo.Diagnostics
{
    using PRIRORA.WelveZo.Operations;
    using PRIRORA.WelveZo.Diagnostics;
    using DanteFacade.ConMon;
    using PRIRORA.CmdInterp;
    using System;
    using System.ComponentModel.Composition;

    [Export(typeof(CommandProvider))]
    internal class ControlMessageCommand : MessageCommandProvider
    {
        public ControlMessageCommand()
        {
        }

        /// <summary>
        /// A new Cmd is built on every get, and destination is a mandatory argument here, unlike in
        /// TXMon.
        /// </summary>
        public override Cmd Command => new Cmd("TXCon", "Send PRIRORA vendor control message(s).",
                SendMessages, OperationArgument, DestinationArgument);

        private void SendMessages(UserArgumentValues argumentValues)
        {
            // A null result means the operation name was absent or matched no type, so nothing is
            // sent.
            Operation operation = FindOperation(argumentValues);
            if (operation == null)
            {
                return;
            }

            // Operations without test data are reported by type name and skipped.
            Arguments testArguments = TestOperationArguments.GetTestArgs(operation);
            if (testArguments == null)
            {
                Console.WriteLine("No test data defined for {0}", operation.GetType().Name);
                return;
            }

            string destination;
            argumentValues.GetValueForArgument(DestinationArgumentName, out destination);
            TxMessage[] messages = Handler.Composer.ComposeMessages(operation, testArguments, destination);
            foreach (TxMessage message in messages)
            {
                // Each composed message goes out as its own send request.
                ConMonClient.RequestSendControlMessage(new TxMessageRequest(message));
            }
        }
    }
}
