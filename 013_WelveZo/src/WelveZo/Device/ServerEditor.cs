/*
 * Builds ConMon control messages for one device and sends them through a shared client. ConfigType
 * uses ExtractAssembly to pick its timer interval and UnregisterDialog to request a bulk status;
 * ResolveGroup sends parameter-set operations. Both send paths compose messages through
 * MessageComposer.Instance. Each message is then wrapped by CreateRequest in a request whose
 * callback only traces failures.
 */
using System;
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
    /// Handles sending of operations to a device.
    /// </summary>
    internal sealed class ServerEditor
    {
        /// <summary>
        /// Random source for request delays.
        /// </summary>
        private static readonly Random RandomGenerator = new Random();

        /// <summary>
        /// Trace source for class.
        /// </summary>
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("DevicesController");

        private readonly Client conMonClient;
        
        // Methods
        
        public ServerEditor(Client parent)
        {
            PriroraAssert.Assert(parent != null, "conMonClient != null");
            conMonClient = parent;
        }
        
        public static double ExtractAssembly(int minDelayMilliseconds, int maxDelayMilliseconds)
        {
            PriroraAssert.Assert(minDelayMilliseconds >= 1, "minDelayMilliseconds >= 1");
            PriroraAssert.Assert(minDelayMilliseconds < maxDelayMilliseconds, "minDelayMilliseconds < maxDelayMilliseconds");
            
            int returnValue;
            // System.Random is not thread-safe, and this single static instance is shared by every
            // instance and by timer threads, so each draw is serialized.
            lock (RandomGenerator)
            {
                // The upper bound of Next is exclusive, so for 1500 and 6000 the result is between
                // 1500 and 5999 inclusive.
                returnValue = RandomGenerator.Next(minDelayMilliseconds, maxDelayMilliseconds);
            }
            
            PriroraAssert.Assert(returnValue >= 1, "returnValue >= 1");
            // Returned as double so it can be passed directly as a System.Timers.Timer interval.
            return returnValue;
        }

        public void UnregisterDialog(string deviceName, CommsContract commsContract)
        {
            PriroraAssert.Assert(deviceName != null, "deviceName != null");
            PriroraAssert.Assert(commsContract != null, "commsContract != null");
            
            var arguments = CreateBulkStatusArguments(commsContract);
            TxMessage[] messages = ComposeMessages<RequestParameterOperation>(arguments, "RequestBulkStatus", deviceName).ToArray();
            // The bulk status request must compose to exactly one message; zero or several
            // messages throw instead of sending part of the request.
            if (messages.Length != 1) throw new InvalidOperationException("Bulk status must be defined in one message.");
            conMonClient.RequestSendControlMessage(CreateRequest(messages[0]), false);
        }

        public void ResolveGroup(string deviceName, Arguments arguments)
        {
            PriroraAssert.Assert(deviceName != null, "deviceName != null");
            PriroraAssert.Assert(arguments != null, "arguments != null");

            // A set operation may compose to several messages; each is sent as its own request, in
            // array order, with no check on the count.
            TxMessage[] messages = ComposeMessages<SetParameterOperation>(arguments, "SetParameterStates", deviceName).ToArray();
            foreach (TxMessage message in messages)
            {
                conMonClient.RequestSendControlMessage(CreateRequest(message), false);
            }
        }
        
        private static Arguments CreateBulkStatusArguments(CommsContract commsContract)
        {
            PriroraAssert.Assert(commsContract != null);
            // Describes a get of the BulkStatus parameter, with the agreed contract attached for
            // message composition.
            return new Arguments(Result.Get, ParameterId.BulkStatus) { CommsContract = commsContract };
        }
        
        private TxMessage[] ComposeMessages<TOperation>(Arguments arguments, string methodName, string deviceName)
            where TOperation : Operation
        {
            PriroraAssert.Assert(arguments != null);
            TxMessage[] messages = MessageComposer.Instance.ComposeMessages<TOperation>(arguments, methodName, true, deviceName);
            PriroraAssert.Assert(messages != null);
            return messages;
        }
        
        private TxMessageRequest CreateRequest(TxMessage message)
        {
            var request = new TxMessageRequest(message);
            // Only failures are traced, at Error level; success is silent and nothing is retried
            // or reported back to the caller.
            request.Callback = r =>
            {
                if (!r.WasSuccessful)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, $"TxMessageRequest {r} failed with {r.ErrorString}");
                }
            };
            return request;
        }
    }
}
