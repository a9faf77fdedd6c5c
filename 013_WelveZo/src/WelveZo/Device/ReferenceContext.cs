/*
 * Turns argument objects into transmit messages through the shared MessageComposer and hands each
 * message to the injected Client, always passing false as the send flag. JoinComponent builds a
 * Register request that carries a comms contract and must fit in exactly one message. ViewPage
 * sends parameter states, which the composer may split across several messages. Every request gets
 * a callback that only logs failures to a trace source shared by all instances. A static helper
 * picks a random delay from a range.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
    /// <summary>
    /// Sends control messages to a device.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class is thread-safe.
    /// </para>
    /// </remarks>
    internal sealed class ReferenceContext
    {
        /// <summary>
        /// Shared by every instance, and Random is not thread-safe, so ChangeOptions locks on it
        /// before drawing a value.
        /// </summary>
        private static readonly Random random = new Random();
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("DevicesController");

        private readonly Client client;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceContext"/> class.
        /// </summary>
        /// <param name="client">
        /// A client with which to communicate with the device.
        /// </param>
        public ReferenceContext(Client client)
        {
            PriroraAssert.Assert(client != null, "conMonClient != null");
            this.client = client;
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so ChangeOptions(10, 20) yields a whole number
        /// from 10 to 19, returned as a double; the asserts require min ≥ 1 and min &lt; max, which
        /// keeps the result at 1 or more.
        /// </summary>
        public static double ChangeOptions(int minDelayMilliseconds, int maxDelayMilliseconds)
        {
            PriroraAssert.Assert(minDelayMilliseconds >= 1, "minDelayMilliseconds >= 1");
            PriroraAssert.Assert(minDelayMilliseconds < maxDelayMilliseconds, "minDelayMilliseconds < maxDelayMilliseconds");

            int returnValue;
            lock (random)
            {
                returnValue = random.Next(minDelayMilliseconds, maxDelayMilliseconds);
            }

            PriroraAssert.Assert(returnValue >= 1, "returnValue >= 1");
            return returnValue;
        }

        private static Arguments CreateRegisterArguments(CommsContract arguments)
        {
            PriroraAssert.Assert(arguments != null);
            // Register targets the ConMon parameter and carries the contract in the CommsContract
            // property rather than as a constructor argument.
            return new Arguments(Result.Register, ParameterId.ConMon) { CommsContract = arguments };
        }

        public void JoinComponent(string deviceName, CommsContract commsContract)
        {
            PriroraAssert.Assert(deviceName != null, "deviceName != null");
            PriroraAssert.Assert(commsContract != null, "commsContract != null");
            var args = CreateRegisterArguments(commsContract);
            TxMessage[] messages = ComposeMessages<RequestParameterOperation>(args, "RequestBulkStatus", deviceName).ToArray();
            // Zero messages or more than one both throw, and nothing has been sent at that point.
            if (messages.Length != 1)
                throw new InvalidOperationException("Bulk status must be defined in one message.");

            client.RequestSendControlMessage(CreateRequest(messages[0]!), false);
        }

        public void ViewPage(string deviceName, Arguments messages)
        {
            PriroraAssert.Assert(deviceName != null, "deviceName != null");
            PriroraAssert.Assert(messages != null, "arguments != null");
            var txMessages =
                ComposeMessages<SetParameterOperation>(messages, "SetParameterStates", deviceName);
            // Messages are sent one at a time in the order the composer returned them, and the
            // loop does not wait for earlier sends to finish.
            foreach (var txMessage in txMessages)
                client.RequestSendControlMessage(CreateRequest(txMessage!), false);
        }

        private IEnumerable<TxMessage> ComposeMessages<TF>(Arguments arguments,
            string v, string creator) where TF : Operation
        {
            PriroraAssert.Assert(arguments != null);
            var messages = MessageComposer.Instance.ComposeMessages<TF>(
                arguments, v, true, creator);
            PriroraAssert.Assert(messages != null);
            return messages;
        }

        private TxMessageRequest CreateRequest(TxMessage message)
        {
            TxMessageRequest request = new TxMessageRequest(message);
            // The callback only traces an error with the request's error string; successful
            // requests are not reported and failed ones are not retried.
            request.Callback =
                txMessageRequest =>
                {
                    if (!txMessageRequest.WasSuccessful)
                        logger.TraceEvent(TraceEventType.Error, 0,
                            $"TxMessageRequest {txMessageRequest} failed with {txMessageRequest.ErrorString}");
                };
            return request;
        }        
    }
}
