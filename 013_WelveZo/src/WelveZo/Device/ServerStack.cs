namespace WelveZo.Device
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using DanteFacade.ConMon;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Implementation.Messaging;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    
    /// <summary>
    /// This class is the overarching class encapsulating all the DeviceManagerClasses
    /// on a List of all the devices on a network, and their matching Channels.
    /// </summary>
    internal sealed class ServerStack {
        /// <summary>
        /// The random used in the main class.
        /// </summary>
        private static readonly Random Random = new Random();

        /// <summary>
        /// The TraceSource to use.
        /// </summary>
        private static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("DevicesController");

        /// <summary>
        /// The ConMon client to use to send messages.
        /// </summary>
        private readonly PRIRORA.DanteDotNet.ConMon.Client conMonClient;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="conMonClient">The conMonClient we will be using.</param>
        public ServerStack(PRIRORA.DanteDotNet.ConMon.Client conMonClient) {
            // Asserted here only; a null client would fail later at first send.
            PriroraAssert.Assert(conMonClient != null, "conMonClient != null");
            this.conMonClient = conMonClient;
        }

        /// <summary>
        /// Returns a random delay in milliseconds between the given min and max bounds.
        /// </summary>
        /// <param name="minDelayMilliseconds">The minimum delay to wait for.</param>
        /// <param name="maxDelayMilliseconds">The maximum delay to wait for (exclusive).</param>
        /// <returns>A random int representing a random amount of time to wait.</returns>
        public static double JoinEditor(int minDelayMilliseconds, int maxDelayMilliseconds) {
            // Param asserts.
            PriroraAssert.Assert(minDelayMilliseconds >= 1, "minDelayMilliseconds >= 1");
            // Random.Next treats the upper bound as exclusive, so min 10 and max 20 yields 10 to
            // 19.
            PriroraAssert.Assert(minDelayMilliseconds < maxDelayMilliseconds, "minDelayMilliseconds < maxDelayMilliseconds");

            // return a random num between given.
            int result;
            lock (Random) {
                result = Random.Next(minDelayMilliseconds, maxDelayMilliseconds);
            }

            // Holds whenever the min assertion holds, since Next never returns below its lower
            // bound.
            PriroraAssert.Assert(result >= 1, "returnValue >= 1");

            return result;
        }

        /// <summary>
        /// Get the StateTx message to send to the device.
        /// </summary>
        /// <param name="commsContract">The Comms Contract to send with.</param>
        /// <returns>The arguments of the bulk status request.</returns>
        private static Operations.Arguments CreateBulkStatusArguments(CommsContract commsContract) {
            PriroraAssert.Assert(commsContract != null);

            return new Operations.Arguments(Operations.Result.Get, ParameterId.BulkStatus) {
                CommsContract = commsContract,
            };
        }

        /// <summary>
        /// Sends a StateTx to the device.
        /// </summary>
        /// <param name="deviceName">The network name of the device to send the request to.</param>
        /// <param name="commsContract">The Comms Contract to send with</param>
        public void ExtractActivity(string deviceName, CommsContract commsContract) {
            // A single bulk request is expected; several composed messages raise an error instead
            // of being sent partly.
            PriroraAssert.Assert(deviceName != null, "deviceName != null");
            PriroraAssert.Assert(commsContract != null, "commsContract != null");

            // Define the arguments
            var arguments = CreateBulkStatusArguments(commsContract);

            // Add the Versioned Actions
            var messages = this.ComposeMessages<Operations.RequestParameterOperation>(arguments, "RequestBulkStatus", deviceName)
                .ToArray();

            // Rejected before any send, so no partial bulk request reaches the device.
            if (messages.Length != 1)
                throw new InvalidOperationException("Bulk status must be defined in one message.");

            // The send is requested without waiting; failures are only traced in the request
            // callback.
            this.conMonClient.RequestSendControlMessage(this.CreateControlRequest(messages[0]), false);
        }

        /// <summary>
        /// Sends a bulk SetRequest to the device.
        /// </summary>
        /// <param name="deviceName">The network name of the device to send the request to.</param>
        /// <param name="arguments">The Arguments, for one or more messages.</param>
        public void CleanBookmark(string deviceName, Operations.Arguments arguments) {
            PriroraAssert.Assert(deviceName != null, "deviceName != null");
            PriroraAssert.Assert(arguments != null, "arguments != null");
            
            // Add the Versioned Actions
            var messages = this.ComposeMessages<Operations.SetParameterOperation>(arguments, "SetParameterStates", deviceName);

            // Messages go out one by one; if one send throws, the later ones are not requested.
            foreach (var msg in messages)
                this.conMonClient.RequestSendControlMessage(this.CreateControlRequest(msg), false);
        }

        /// <summary>
        /// Composes Messages.
        /// </summary>
        /// <typeparam name="TOperation">The Operation to be versioned and added to the message.</typeparam>
        /// <param name="arguments">The Arguments to pass to the composer.</param>
        /// <param name="messageName">The name to use for the tracing in the Composer.</param>
        /// <param name="deviceName">The name of the Device this message is going to.</param>
        /// <returns>The composed messages.</returns>
        private IEnumerable<TxMessage> ComposeMessages<TOperation>(Operations.Arguments arguments, string messageName, string deviceName)
            where TOperation : Operations.Operation {
            PriroraAssert.Assert(arguments != null);

            // Generate Message
            var msgArray = MessageComposer.Instance.ComposeMessages<TOperation>(arguments, messageName, true, deviceName);

            // An empty sequence passes this check, and CleanBookmark then sends nothing.
            PriroraAssert.Assert(msgArray != null);

            return msgArray;
        }

        /// <summary>
        /// Creates a request to transmit the given TxMessage at the devices Control Port.
        /// </summary>
        /// <param name="txMessage">The message the request contains.</param>
        /// <returns>A Control TxMessageRequest.</returns>
        private TxMessageRequest CreateControlRequest(TxMessage txMessage) {
            // create the request
            var retValue = new TxMessageRequest(txMessage) {
                Callback = delegate(TxMessageRequest request) {
                    // Failed sends are only logged at error level; nothing retries or reports back
                    // to the caller.
                    if (!request.WasSuccessful) {
                        var warningMessage = string.Format("TxMessageRequest {0} failed with {1}", request,
                            request.ResultString);

                        Tracer.TraceEvent(TraceEventType.Error, 0, warningMessage);
                    }
                },
            };


            return retValue;
        }
    }
}
