namespace PRIRORA.WelveZo.Device
{
    using Client = PRIRORA.DanteDotNet.ConMon.Client;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Implementation.Messaging;
    using PRIRORA.WelveZo.Implementation.Operations;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using DanteFacade.ConMon;
    
    /// <summary>
    /// This allows the communication of PRIRORA ConMon Protocol blocks.
    /// </summary>
    public sealed class DevicesController
    {
        #region Fields

        /// <summary>
        /// Singleton instance of class <see cref="System.Random"/>.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// The ConMon client used to send control messages.
        /// </summary>
        private readonly Client conMonClient;

        /// <summary>
        /// The trace source.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(DevicesController));

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesController"/> class.
        /// </summary>
        /// <param name="conMonClient">
        /// The <see cref="Client"/> for communicating with any Dante devices.
        /// </param>
        public DevicesController(Client conMonClient)
        {
            // Every send in this class goes through this client, so it must exist from
            // construction onwards.
            PriroraAssert.Assert(conMonClient != null, "conMonClient != null");
            this.conMonClient = conMonClient;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Calculates a random estimated time when a response from a Dante device would have been received by the wrapper device, in
        /// the range {<paramref name="minDelayMilliseconds"/>, <paramref name="maxDelayMilliseconds"/>}.
        /// </summary>
        /// <param name="minDelayMilliseconds">
        /// The minimum allowable delay in integer milliseconds.
        /// </param>
        /// <param name="maxDelayMilliseconds">
        /// The maximum allowable delay in integer milliseconds.
        /// </param>
        /// <returns>
        /// The random estimated response-receive-time.
        /// </returns>
        public static double GenerateRandomisedRequestDelayMilliseconds(int minDelayMilliseconds, int maxDelayMilliseconds)
        {
            // A minimum of at least 1 keeps the result above zero, which a timer interval built
            // from it requires.
            PriroraAssert.Assert(minDelayMilliseconds >= 1, "minDelayMilliseconds >= 1");
            // Random.Next throws when the minimum exceeds the maximum. The strict check also keeps
            // the range from being empty.
            PriroraAssert.Assert(minDelayMilliseconds < maxDelayMilliseconds, "minDelayMilliseconds < maxDelayMilliseconds");

            // The upper bound of Random.Next is exclusive. For example, 1500 and 6000 give a whole
            // number from 1500 to 5999 milliseconds.
            int returnValue;
            lock (random)
            {
                returnValue = random.Next(minDelayMilliseconds, maxDelayMilliseconds);
            }
            PriroraAssert.Assert(returnValue >= 1, "returnValue >= 1");

            // The int widens to double for use as a timer interval, so the value is always whole
            // milliseconds.
            return returnValue;
        }

        /// <summary>
        /// Requests all ConMon parameter states from the referenced Contract's Dante device.
        /// </summary>
        public void RequestBulkStatus(string deviceName, CommsContract commsContract)
        {
            PriroraAssert.Assert(deviceName != null, "deviceName != null");
            PriroraAssert.Assert(commsContract != null, "commsContract != null");

            var arguments = BuildBulkStatusArguments(commsContract);

            var messages = this.ComposeMessages<RequestParameterOperation>(arguments, "RequestBulkStatus", deviceName).ToArray();
            // Bulk status must go out as exactly one message. Zero or several composed messages
            // throw, and nothing is sent.
            if (messages.Length != 1)
            {
                throw new InvalidOperationException("Bulk status must be defined in one message.");
            }

            var request = CreateRequest(messages[0]);
            this.conMonClient.RequestSendControlMessage(request, false);
        }

        /// <summary>
        /// Sets the ConMon parameter states so defined with the supplied Contract. 
        /// </summary>
        /// <param name="deviceName">
        /// The intended recipient Dante device, so can embody appropriate debug contexts.
        /// </param>
        /// <param name="arguments">
        /// The ConMon parameter states to set at the device.
        /// </param>
        public void SetParameterStates(string deviceName, Arguments arguments)
        {
            PriroraAssert.Assert(deviceName != null, "deviceName != null");
            PriroraAssert.Assert(arguments != null, "arguments != null");

            // Unlike bulk status, a parameter set may compose into several messages, and each is
            // sent as its own request.
            var messages = this.ComposeMessages<SetParameterOperation>(arguments, "SetParameterStates", deviceName);
            foreach (var message in messages)
            {
                var request = CreateRequest(message);
                this.conMonClient.RequestSendControlMessage(request, false);
            }
        }

        /// <summary>
        /// Builds the arguments of a bulk status request under the referenced Contract.
        /// </summary>
        /// <returns>
        /// The arguments containing the Contract.
        /// </returns>
        private static Arguments BuildBulkStatusArguments(CommsContract contract)
        {
            PriroraAssert.Assert(contract != null);

            // The contract travels inside the arguments, so the composed request is built under
            // the agreed or provisional contract.
            return new Arguments(Result.Get, ParameterId.BulkStatus)
            {
                CommsContract = contract,
            };
        }

        private IEnumerable<TxMessage> ComposeMessages<TOperation>(Arguments arguments, string callerName, string deviceName)
            where TOperation : Operation
        {
            PriroraAssert.Assert(arguments != null);

            var messages = MessageComposer.Instance.ComposeMessages<TOperation>(arguments, callerName, true, deviceName);
            PriroraAssert.Assert(messages != null);
            return messages;
        }

        private static TxMessageRequest CreateRequest(TxMessage message)
        {
            var request = new TxMessageRequest(message);
            // The callback only traces failures. Success is not reported back to the caller, and a
            // failed request is not retried here.
            request.Callback = completedRequest =>
                {
                    if (!completedRequest.WasSuccessful)
                    {
                        trace.TraceEvent(
                            TraceEventType.Error,
                            0,
                            string.Format("TxMessageRequest {0} failed with {1}", completedRequest, completedRequest.ResultString));
                    }
                };
            return request;
        }

        #endregion
    }
}
