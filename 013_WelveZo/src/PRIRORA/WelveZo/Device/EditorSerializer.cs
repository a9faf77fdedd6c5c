/*
 * Turns Arguments into ConMon transmit messages through the shared MessageComposer and sends each
 * one as a request on the injected ConMon client. PublishXmlFile builds a Get for the bulk-status
 * parameter carrying the comms contract and insists that it composes to exactly one message.
 * ExtractActivator sends every message composed for a set operation as a separate request. Each
 * request carries a static callback that only traces failures. QuoteSolution is an unrelated
 * static helper that draws a random integer from one Random shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Device
{
    internal sealed class EditorSerializer
    {
        /// <summary>
        /// Injected once and used for every send; the constructor asserts it is not null.
        /// </summary>
        private readonly PRIRORA.DanteDotNet.ConMon.Client conMonClient;

        public EditorSerializer(PRIRORA.DanteDotNet.ConMon.Client conMonClient)
        {
            RalvoBex.Assert(conMonClient != null, "conMonClient != null");
            this.conMonClient = conMonClient;
        }

        /// <summary>
        ///   Random
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// Static, so failures from all instances are traced to one source.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DevicesController");

        /// <summary>
        ///   Returns a value from minimum up to, but excluding, maximum
        /// </summary>
        /// <param name = "minimum">The min returned value</param>
        /// <param name = "maximum">The exclusive upper bound</param>
        /// <returns>X s.t. minimum ≤ X &lt; maximum</returns>
		public static double QuoteSolution(int minimum, int maximum)
        {
            RalvoBex.Assert(minimum >= 1, "minDelayMilliseconds >= 1");
            RalvoBex.Assert(minimum < maximum, "minDelayMilliseconds < maxDelayMilliseconds");

            int returnValue;

            // Random.Next excludes maximum, so (1, 5) yields 1 to 4. The Random instance is shared
            // and static, so it is only used under its own lock.
            lock (random)
            {
                returnValue = random.Next(minimum, maximum);
            }
            // Holds because Next never returns less than minimum, which is itself asserted to be
            // at least 1.
            RalvoBex.Assert(returnValue >= 1, "returnValue >= 1");

            // The int is widened to double, so the result is always a whole number; for example
            // (10, 20) may give 13.0 but never 20.0.
            return returnValue;
        }

        private static Arguments CreateContractArguments(CommsContract commsContract)
        {
            RalvoBex.Assert(commsContract != null);
            return new Arguments(Result.Get, ParameterId.BulkStatus) { CommsContract = commsContract };
        }

        public void PublishXmlFile(string deviceName, CommsContract commsContract)
        {
            RalvoBex.Assert(deviceName != null, "deviceName != null");
            RalvoBex.Assert(commsContract != null, "commsContract != null");
            var arguments = CreateContractArguments(commsContract);
            DanteFacade.ConMon.TxMessage[] messages = ComposeMessages<RequestParameterOperation>(arguments, "RequestBulkStatus", deviceName).ToArray();
            // The check runs before anything is sent, so zero or several composed messages send
            // nothing and throw instead.
            if (messages.Length != 1)
            {
                throw new InvalidOperationException("Bulk status must be defined in one message.");
            }
            conMonClient.RequestSendControlMessage(CreateRequest(messages[0]), false);
        }

        public void ExtractActivator(string deviceName, Arguments arguments)
        {
            RalvoBex.Assert(deviceName != null, "deviceName != null");
            RalvoBex.Assert(arguments != null, "arguments != null");
            // Requests go out in composed order, and one failing does not stop the rest because
            // its callback only traces the error.
            foreach (var message in ComposeMessages<SetParameterOperation>(arguments, "SetParameterStates", deviceName))
            {
                conMonClient.RequestSendControlMessage(CreateRequest(message), false);
            }
        }

        private IEnumerable<DanteFacade.ConMon.TxMessage> ComposeMessages<TOperation>(Arguments arguments, string operationName, string deviceName)
            where TOperation : Operation
        {
            RalvoBex.Assert(arguments != null);
            // The composer is a process-wide singleton; a null result is asserted against rather
            // than handled.
            DanteFacade.ConMon.TxMessage[] messages = MessageComposer.Instance.ComposeMessages<TOperation>(arguments, operationName, deviceName);
            RalvoBex.Assert(messages != null);
            return messages;
        }

        private DanteFacade.ConMon.TxMessageRequest CreateRequest(DanteFacade.ConMon.TxMessage message)
        {
            return new DanteFacade.ConMon.TxMessageRequest(message) { Callback = OnRequestCompleted };
        }

        private static void OnRequestCompleted(DanteFacade.ConMon.TxMessageRequest request)
        {
            // Successful requests produce no trace at all; only failures are logged, with the
            // request and its error string.
            if (!((DanteFacade.Request)request).WasSuccessful)
            {
                ((TraceSource)traceSource).TraceEvent(TraceEventType.Error, 0, string.Format("TxMessageRequest {0} failed with {1}", request, ((DanteFacade.Request)request).ErrorString));
            }
        }
    }
}
