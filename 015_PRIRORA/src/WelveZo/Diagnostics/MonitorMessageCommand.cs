/*
 * Defines the TXMon command. It finds the operation and composes messages the same way TXCon does.
 * The destination is an optional switch, and each message is sent as a monitoring message on a
 * channel chosen by whether a destination was given.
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
    internal class MonitorMessageCommand : MessageCommandProvider
    {
        public MonitorMessageCommand()
        {
        }

        /// <summary>
        /// DestinationSwitch ('d') makes the destination optional, which is why destination can be
        /// null below.
        /// </summary>
        public override Cmd Command => new Cmd("TXMon", "Send PRIRORA vendor monitor message(s).",
                SendMessages, OperationArgument, DestinationSwitch);

        private void SendMessages(UserArgumentValues argumentValues)
        {
            Operation operation = FindOperation(argumentValues);
            if(operation == null)
            {
                return;
            }

            Arguments testArguments = TestOperationArguments.GetTestArgs(operation);
            if (testArguments == null)
            {
                Console.WriteLine("No test data defined for {0}", operation.GetType().Name);
                return;
            }

            string destination;
            argumentValues.GetValueForArgument(DestinationArgumentName, out destination);
            TxMessage[] messages = Handler.Composer.ComposeMessages(operation, testArguments, destination);

            // A named destination selects the DBMP channel, and with no destination the messages
            // go out on EBMP.
            ChannelType channelType = destination != null ? ChannelType.DBMP : ChannelType.EBMP;
            foreach(TxMessage message in messages)
            {
                // Every message of one command uses the same channel type.
                ConMonClient.RequestSendMonitoringMessage(new TxMessageRequest(message), channelType);
            }
        }
    }
}
