/*
 * Sends parameter requests to a named device. Arguments are composed into messages through the
 * message handler's composer, and each message is wrapped in a request with a completion callback
 * and sent through the Client. Bulk status is a fixed get request for version 1 of the BulkStatus
 * parameter and must fit in one message.
 */
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Operations;
using System;
using System.Collections.Generic;
using System.Linq;
using Client = PRIRORA.DanteDotNet.ConMon.Client;

namespace WelveZo
{
    internal sealed class DeviceParameterClient
    {
        private static readonly Random random = new Random();
        private static readonly Arguments bulkStatusArguments =
            new Arguments(Result.Get,
                new VersionedParameterId(ParameterId.BulkStatus, 1));
        private readonly MessageHandler messageHandler;

        public DeviceParameterClient(MessageHandler messageHandler, Client client)
        {
            this.messageHandler = messageHandler;
            Client = client;
        }

        /// <summary>
        /// Returns an integer from minValue up to, but not including, maxValue, widened to double.
        /// </summary>
        public static double NextRandom(int minValue, int maxValue)
        {
            return random.Next(minValue, maxValue);
        }

        public void RequestBulkStatus(string deviceName)
        {
            var messages = ComposeMessages<RequestParameterOperation>(deviceName, bulkStatusArguments)
                .ToArray();
            // A bulk status request that spans several messages is treated as an error rather than
            // sent in parts.
            if (messages.Length != 1)
            {
                throw new InvalidOperationException("Bulk status should always be defined in one message.");
            }

            var request = CreateRequest(messages[0]);
            SendRequest(request);
        }

        public bool SetParameters(string deviceName, Arguments arguments)
        {
            var requests = ComposeMessages<SetParameterOperation>(deviceName, arguments)
                .Select(CreateRequest);
            // All stops at the first send that returns false, so later requests are never sent. It
            // also returns true when there are no messages.
            return requests.All(SendRequest);
        }

        private TxMessageRequest CreateRequest(TxMessage message)
        {
            var request = new TxMessageRequest(message);
            request.Callback = OnRequestCompleted;
            return request;
        }

        private IEnumerable<TxMessage> ComposeMessages<TOperation>(string deviceName, Arguments arguments) where TOperation : Operation
        {
            return messageHandler.Composer.ComposeMessages<TOperation>(arguments, deviceName);
        }

        private bool SendRequest(TxMessageRequest request)
        {
            return Client.RequestSendControlMessage(request);
        }

        private void OnRequestCompleted(TxMessageRequest request)
        {

        }

        public Client Client { get; }
    }
}
