using DanteFacade.ConMon;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Implementation.Streaming;
using WelveZo.Implementation;

using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.WelveZo.Implementation.Messaging
{
   /// <summary>
   /// Single shared instance, created on first use of Instance; Lazy with its default mode creates
   /// it only once even when several threads race.
   /// </summary>
   public sealed class MessageComposer
   {
      private MessageComposer() { }

      private static readonly Lazy<MessageComposer> s_Instance =
          new Lazy<MessageComposer>(() => new MessageComposer());

      private static readonly TraceSource s_trace = new SeverityTraceSource("WelveZo.Implementation.Messaging.MessageComposer");
      public static MessageComposer Instance => s_Instance.Value;

      /// <summary>
      /// Resolves each destination name once and leaves out names whose device or device ID cannot
      /// be found, so lookups for those names come back empty.
      /// </summary>
      private static Dictionary<string, DeviceId> GetDestinationDeviceIds(IEnumerable<TxMessage> messages)
      {
         PriroraAssert.Assert(messages != null);

         // Distinct stops ToDictionary from throwing on a duplicate key when several messages
         // share a destination.
         return messages
             .Select(message => message.DestinationDeviceName)
             .Distinct()
             .Select(deviceName =>
             {
                Device device = DeviceExtensions.GetDevice(deviceName);
                DeviceId deviceId = device?.SafelyGetDeviceId();
                if (deviceId != null)
                {
                   return new { deviceName, deviceId };
                }
                else
                {
                   return null;
                }
             })
             .WhereNotNull()
             .ToDictionary(x => x.deviceName, x => x.deviceId);
      }

      /// <summary>
      /// Used by the framework to compose DBB specific messages.
      /// Composes new messages for the specified operation using the provided arguments,
      /// will break the message if it would have exceeded the device message size restriction.
      /// </summary>
      /// <typeparam name="TOperation">The operation (get or set).</typeparam>
      /// <param name="arguments">The set of DBB protocol parameters.</param>
      /// <param name="description">The description of the messages to be composed.</param>
      /// <param name="destinationDeviceName">The destination device name. If given, it is used to set the <see cref="TxMessage.DestinationDeviceName"></see> property.</param>
      /// <param name="buildingControlMessages">Whether the <see cref="MessagePayload"></see> slices should be formatted as Control messages.</param>
      /// <returns>New DBB protocol messages.</returns>
      public TxMessage[] ComposeMessages<TOperation>(Arguments arguments, string description, bool buildingControlMessages, string destinationDeviceName = null) where TOperation : Operation
      {
         Type operationType = typeof(TOperation);
         Operation operation;
         // The operation type must be registered in OperationContainer; an unregistered type
         // throws rather than yielding an empty array.
         if (!OperationContainer.Instance.TryGetOperation(operationType, out operation))
         {
            throw new NotSupportedException($"{operationType} is not supported");
         }

         return ComposeMessagePayloads(operation, arguments, buildingControlMessages)
            .Select(messagePayload =>
            {
               // A null or empty destination uses the constructor without a destination name.
               if (string.IsNullOrEmpty(destinationDeviceName))
               {
                  return new TxMessage(Constants.PriroraVendorId, messagePayload, description);
               }

               return new TxMessage(destinationDeviceName, Constants.PriroraVendorId, messagePayload, description);
            })
            .ToArray();
      }

      private static IEnumerable<byte> GetBigEndianBytes(uint binary)
      {
         // BitConverter follows host byte order; reversing gives big-endian output on a
         // little-endian host, e.g. 0x01020304 becomes 01 02 03 04.
         return BitConverter.GetBytes(binary).Reverse();
      }

      private static IEnumerable<byte> SerializeIntegers(IEnumerable<uint> integers)
      {
         return integers.SelectMany(GetBigEndianBytes);
      }

      /// <summary>
      /// Serializes the given protocol set to a list of unsigned integers.
      /// </summary>
      /// <param name="parameterId">The parameter ID.</param>
      /// <param name="parameterData">The parameter data.</param>
      /// <param name="operation">The operation.</param>
      /// <returns>The encoded data.</returns>
      private static uint[] EncodeParameter(ParameterId parameterId, ParameterData parameterData, Operation operation)
      {
         // Words go in this order: dereferencer words, then the encoded state, then the result
         // code. An operation that is not a ParameterOperation gets the state but no result code.
         List<uint> integers = new List<uint>();

         var versionTypeCodec = new ParameterDereferencer(parameterData);
         integers.AddRange(versionTypeCodec.Words);

         if ((operation as ParameterOperation)?.ContainsParameterData ?? true)
         {
            TypeCodec typeCodec = TypeCodecLookup.Instance.GetCodec(parameterId);
            integers.AddRange(typeCodec.Encode(parameterData.State));
         }

         if ((operation as ParameterOperation)?.ContainsResultCode ?? false)
         {
            integers.Add((uint)parameterData.ResultCode);
         }

         return integers.ToArray();
      }

      /// <summary>
      /// Serializes the given arguments composing the networking modules into groups that fit within a single device's interface
      /// </summary>
      /// <param name="operation">The operation (GetModuleCodeBlock/SetModuleFormattingPacket) that the provided arguments will be used for</param>
      /// <param name="arguments">Arguments to be serialized</param>
      /// <param name="buildingControlMessages">Whether the <see cref="MessagePayload"></see> slices should be formatted as Control messages.</param>
      /// <returns>The generated <see cref="MessagePayload">message payloads</see> that contains all of the serialized messages from the provided operation</returns>
      public MessagePayload[] ComposeMessagePayloads(Operation operation, Arguments arguments, bool buildingControlMessages)
      {
         // The stub's legacy flag is taken from device contract versioning, so the stub carries
         // the contract version word exactly when the protocol version supports it (WordCount 6,
         // otherwise 5).
         var stubSet = new StubSet(arguments.CommsContract.ProtocolVersion, arguments.CommsContract.DeviceContractVersion, operation.OpCode, arguments.CommsContract.ProtocolVersion.VersionHasDeviceContractVersioning());

         // Guarantee that we won't exceed the largest message size for DBB control
         uint maximumMessageSize = buildingControlMessages ? MessagePayload.MaxControlSizeBytes : MessagePayload.MaxMonitoringSizeBytes;

         var builtMessagePayloads = new List<byte[]>();
         foreach (var parameterStateCollection in arguments.ParameterStates)
         {
            // A parameter with no states still produces its own payload: a header with size 0,
            // checksum 0 and no body.
            if (!parameterStateCollection.States.Any())
            {
               /// Create a ParameterHeader to handle a code block with no set of data in the instructions
               ParameterHeader parameterHeader = new ParameterHeader(
                  parameterStateCollection.ParameterId,
               /// A ResultCode only need be provided on a Response, so we can leave it at zero for every Request that we encounter
                  size: 0,
                  checksum: 0,
                  hasLegacyParameterVersion: stubSet.ProtocolVersion.VersionHasLegacyParameterVersioning());

               builtMessagePayloads.Add(SerializeIntegers(parameterHeader.Words).ToArray());
               continue;
            }

            /// Begin with the maximumMessageSize allowed and then subtract how much is needed for the message header and the code block header, both counted in integers
            uint messageBodySpace = maximumMessageSize - (stubSet.WordCount + (uint)new ParameterHeader(parameterStateCollection.ParameterId, 0, 0, stubSet.ProtocolVersion.VersionHasLegacyParameterVersioning()).Words.Count()) * sizeof(uint);

            var workingIntegers = new List<uint>();
            // The loop uses <= so it makes one pass beyond the last state, with null data. That
            // pass flushes whatever is left in workingIntegers.
            for (int stateIndex = 0; stateIndex <= parameterStateCollection.States.Count(); stateIndex++)
            {
               var iteratingOverExcess = stateIndex >= parameterStateCollection.States.Count();
               var parameterData = iteratingOverExcess ? null : parameterStateCollection.States.ElementAt(stateIndex);
               var integers = (parameterData != null)
                  ? EncodeParameter(
                        parameterStateCollection.ParameterId,
                        parameterData,
                        operation)
                  : null;

               /// If we have reached beyond the count provided or we have exceeded we need to encode all captured integers to be referenced in a code block
               var withinParameterIdDistance = integers == null || (workingIntegers.Count + integers.Length) * sizeof(uint) <= messageBodySpace;
               // A block is closed on the extra pass or when the next parameter would overflow.
               // That parameter then starts the next block, so one parameter's words are never
               // split across payloads and each payload holds a single parameter ID.
               if (iteratingOverExcess || !withinParameterIdDistance)
               {
                  ParameterHeader parameterHeader = new ParameterHeader(
                     parameterStateCollection.ParameterId,
                     size: (uint)workingIntegers.Count,
                     checksum: ChecksumCalculator.CalculateChecksum(workingIntegers),
                     hasLegacyParameterVersion: stubSet.ProtocolVersion.VersionHasLegacyParameterVersioning());
                  // The header's size counts words, not bytes, and the checksum covers only the
                  // body words.
                  builtMessagePayloads.Add(SerializeIntegers(parameterHeader.Words.Concat(workingIntegers)).ToArray());
                  workingIntegers.Clear();
               }

               /// There might be an excess that might fit in the queue for the next code block so we can't ignore null
               if (integers != null)
               {
                  workingIntegers.AddRange(integers);
               }
            }
         }

         // A single payload never gets multi-part fields; they stay zero from the four-argument
         // StubSet constructor.
         var useMultiPartOperations = operation.SupportsMultiPartMessaging && builtMessagePayloads.Count != 1;
         if (useMultiPartOperations)
         {
            stubSet.MultiPartId = Operation.GetNewMultiPartMessageId();
            // With three payloads, the total is 3 and the indices run 0, 1, 2.
            stubSet.MultiPartTotal = (uint)builtMessagePayloads.Count;
         }

         return builtMessagePayloads.Select((binary, index) =>
            {
               if (useMultiPartOperations)
               {
                  // stubSet is shared across payloads. The index must be set and Words
                  // materialized by the inner ToArray before the next element is built; otherwise
                  // every payload would carry the last index.
                  stubSet.MultiPartIndex = (uint)index;
               }

               return new MessagePayload(SerializeIntegers(stubSet.Words).Concat(binary).ToArray());
            }).ToArray();
      }

      /// <summary>
      /// Conditional("DEBUG") removes calls to this method, including evaluation of their
      /// arguments, from builds without DEBUG.
      /// </summary>
      [Conditional("DEBUG")]
      private void TraceTransmissions(TxMessage[] transmissions)
      {
         PriroraAssert.Assert(transmissions != null);

         var deviceIds = GetDestinationDeviceIds(transmissions);
         foreach (var transmission in transmissions)
         {
            var destinationDeviceName = transmission.DestinationDeviceName;
            var destinationDeviceId = deviceIds.TryGetValueOrDefault(destinationDeviceName);
            // Transmissions without a resolvable destination ID are neither decoded nor traced.
            if (destinationDeviceId == null)
            {
               continue;
            }

            Instruction instruction =
                MessageDecoder.Instance.DecodePayload(
                    transmission.Payload,
                    destinationDeviceId,
                    ChannelType.Control,
                    ChannelDirection.Tx);

            PriroraAssert.Assert(instruction != null, "TxMessage can not be decoded: " + transmission);
            // Tracing happens only at Verbose level and only when the decoded instruction carries
            // parameter states.
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose) && instruction.OperationArguments.ParameterStates.Any())
            {
               s_trace.TraceEvent(TraceEventType.Verbose, 0, "Decoded TxMessage bound for {0}: {1}", destinationDeviceName, instruction);
            }
         }
      }
   }
}
