/*
 * Turns a received payload into an Instruction for the sending device, reassembling multi-part
 * messages before decoding. ParsePayload reads the header, rejects unsupported protocol versions
 * and looks up the operation by opcode, then either decodes a single body at once or stores the
 * fragment until every part of that message has arrived. ParseBodies joins the fragments and walks
 * the parameters, checking checksums, decoding values with a codec chosen by parameter id and
 * grouping them by id. Failures return an Instruction with an error result and no parameters, and
 * the shared fragment store is guarded by one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

using ParameterOperation = PRIRORA.WelveZo.Implementation.Operations.ParameterOperation;
using ParameterStateCollection = PRIRORA.WelveZo.Implementation.ParameterStateCollection;

namespace WelveZo.Implementation
{
    // For each DeviceId, keeps track of incoming messages that may be part of a multi-part message
    internal class DomainDictionary
    {
        /// <summary>
        /// Fragments are grouped by sending device, then by multi-part id within that device's
        /// list; an entry is removed here only once its message is complete.
        /// </summary>
        private readonly Dictionary<DeviceId, List<CommandOptions>> multiPartMessages = new Dictionary<DeviceId, List<CommandOptions>>();
        private readonly object multiPartMessagesLock = new object();

        #region Singleton

        /// <summary>
        /// Lazy with its default mode builds the single instance once, even when first touched from
        /// several threads.
        /// </summary>
        private static readonly Lazy<DomainDictionary> instance = new Lazy<DomainDictionary>(() => new DomainDictionary());
        public static DomainDictionary Instance
        {
            get { return instance.Value; }
        }

        private DomainDictionary()
        {
        }

        #endregion

        public Instruction Parse([NotNull] RxMessage message, ChannelType sourceChannelType, ChannelDirection sourceChannelDirection)
        {
            PriroraAssert.Assert(message != null);
            
            return ParsePayload(message.Body.Payload, message.Head.SourceDeviceId, sourceChannelType, sourceChannelDirection);
        }

        /// <summary>
        /// One trailing word per value holds a result code only for a ParameterOperation with
        /// ContainsResultCode; a null operation or any other type gives zero.
        /// </summary>
        private uint GetResultCodeWordCount(Operation operation)
        {
            bool containsResultCodes = (operation as ParameterOperation)?.ContainsResultCode ?? false;
            return containsResultCodes ? 1u : 0u;
        }

        /// <summary>
        /// A channel number takes precedence over an ownership domain; plain ParameterData is used
        /// when the dereferencer has neither.
        /// </summary>
        private ParameterData CreateParameterData([NotNull] ParameterDereferencer reader, ResultCode resultCode, object value)
        {
            if (reader.ChannelNumber.HasValue)
            {
                return new ParameterChannelData(resultCode, reader.ChannelNumber, value);
            }

            if (reader.OwnershipDomain != null)
            {
                return new OwnershipDomainData(reader.OwnershipDomain, resultCode, value);
            }

            return new ParameterData(resultCode, value);
        }

        /// <summary>
        /// Reads size words ahead to compute the value compared with the checksum, then seeks back
        /// size*4 bytes so decoding restarts at the first body word; a size of 3 reads and rewinds
        /// 12 bytes.
        /// </summary>
        private bool IsChecksumInvalid([NotNull] BinaryReader reader, uint size, uint checksum)
        {
            var buffer = new uint[size];
            for (int i = 0; i < (long)size; i++)
            {
                buffer[i] = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
            }
            reader.BaseStream.Seek(-(long) (size*4u), SeekOrigin.Current);

            return ResourceCollection.IncreaseAction(buffer) != checksum;
        }

        private Instruction ParseBodies([NotNull] DeviceId deviceId, [NotNull] CommsContract contract, [NotNull] Operation operation, [NotNull] params IEnumerable<byte>[] bodyBytes)
        {
            // Fragments are concatenated in array order, so multi-part bodies must already sit at
            // their part index.
            var memoryStream = new MemoryStream(bodyBytes.SelectMany(b => b).ToArray(), false);
            var reader = new BinaryReader(memoryStream);

            // Falls back to the default ResultCode when the operation is null or not a
            // ParameterOperation; result is never reassigned in the loop below.
            ResultCode defaultResult = (operation as ParameterOperation)?.DefaultResult ?? default(ResultCode);

            Result result = (Result)(uint) defaultResult;
            var parameters = new Dictionary<ParameterId, List<ParameterData>>();
            bool updateChecksumSeen = false;
            while (memoryStream.Position < memoryStream.Length)
            {
                // Read the parameter header: contains size, checksum and parameter id
                var argName = new MemoryService(reader, contract.ProtocolVersion, operation, updateChecksumSeen);

                // An oversized parameter ends the whole parse with DataAssumedCorrupt before its
                // size is used to allocate the checksum buffer or to seek.
                if (argName.Size > MessagePayload.MaxStaticSizeBytes*4u*100u)
                {
                    return new Instruction(deviceId, new Arguments(Result.DataAssumedCorrupt, null));
                }

                bool isUpdatePackage = result == Result.Update && argName.ParameterId == ParameterId.Unknown;

                // Size counts 32-bit words, so a size of 5 ends 20 bytes after the parameter
                // header.
                long endPosition = memoryStream.Position + argName.Size*4u;

                // Update packages are always checked, but once one has been seen, later ordinary
                // parameters skip the checksum test.
                bool checksumRequired = isUpdatePackage || !updateChecksumSeen;
                if (checksumRequired && IsChecksumInvalid(reader, argName.Size, argName.Checksum))
                {
                    return new Instruction(deviceId, new Arguments(Result.BadChecksum, null));
                }

                if (ParameterIdHelpers.IsDefined(argName.ParameterId))
                {
                    List<ParameterData> values;
                    // A defined id gets an entry even when no value is decoded, so it still
                    // appears in the result, with an empty list.
                    if (!parameters.TryGetValue(argName.ParameterId, out values))
                    {
                        values = new List<ParameterData>();
                        parameters.Add(argName.ParameterId, values);
                    }

                    // Only a ParameterOperation reporting no parameter data skips decoding; a null
                    // or other operation counts as carrying data.
                    if ((operation as ParameterOperation)?.ContainsParameterData ?? true)
                    {
                        if (!isUpdatePackage)
                        {
                            TypeCodec typeCodec = OptionsContext.JoinEditor.ExtractActivity(argName.ParameterId);

                            // Decode until the parameter has been completely read
                            while (memoryStream.Position < endPosition)
                            {
                                ResultCode resultCode = argName.ResultCode;

                                var dereferencer = new ParameterDereferencer(reader, argName.ParameterId);

                                object value = null;
                                // The words left before endPosition, minus a trailing result code
                                // word, bound what the codec may read; 20 bytes left with result
                                // codes gives 5 - 1 = 4 words.
                                uint remainingArgSize = (uint)(endPosition - memoryStream.Position) / 4u - GetResultCodeWordCount(operation);
                                value = typeCodec.Decode(reader, remainingArgSize);

                                if ((operation as ParameterOperation)?.ContainsResultCode ?? false)
                                {
                                    // The result code follows the value and replaces the header's
                                    // code for this value only.
                                    resultCode = (ResultCode)(int)BinaryReaderHelpers.ReadUInt32BigEndian(reader);
                                }

                                values.Add(CreateParameterData(dereferencer, resultCode, value));
                            }
                        }
                    }
                }
                else
                {
                    // Unknown ids are skipped by their size so the stream stays aligned on the
                    // next parameter header.
                    reader.BaseStream.Seek(argName.Size*4u, SeekOrigin.Current);
                }

                // Stays set for the rest of the body once any update package has been seen.
                updateChecksumSeen |= isUpdatePackage;
            }

            // The contract is attached only on this path; every early return carries null
            // parameters and no contract.
            Arguments arguments = new Arguments(result, parameters.Select(kvpair => new ParameterStateCollection(kvpair.Key, kvpair.Value)))
                                  {CommsContract = contract};

            return new Instruction(deviceId, arguments);
        }

        public Instruction ParsePayload(MessagePayload messagePayload, DeviceId deviceId, ChannelType sourceChannelType, ChannelDirection sourceChannelDirection)
        {
            PriroraAssert.Assert(messagePayload != null, "messagePayload is null");
            PriroraAssert.Assert(deviceId != (ByteArrayId)null, "deviceId is null");

            var memoryStream = new MemoryStream(messagePayload.Data, false);
            var reader = new BinaryReader(memoryStream);

            // Read the dante header
            var header = new CommandProvider(reader);

            // Do version check
            if (!ProtocolVersioning.VersionIsComprehensible(header.ProtocolVersion))
            {
                return new Instruction(deviceId, new Arguments(Result.UnsupportedProtocolVersion, null));
            }

            Operation operation;
            // A failed lookup leaves operation null, which the casts in ParseBodies treat like any
            // non-ParameterOperation.
            OperationContainer.Instance.TryGetOperation(header.OpCode, out operation);

            var contract = new CommsContract(header.ProtocolVersion, header.DeviceContractVersion);

            // The remaining data in the memory stream is body data that need to be combined with multi-part bodies, or parsed directly in case of single bodies only
            IEnumerable<byte> bodyBytes = messagePayload.Data.Skip((int) memoryStream.Position);

            // Stays null while a multi-part message is still incomplete, so the caller gets null
            // for every part but the last.
            Instruction instruction = null;

            // Single body
            if (header.MultiPartTotal == 0)
            {
                instruction = ParseBodies(deviceId, contract, operation, bodyBytes);
            }
            else
            {
                // Multiple bodies

                if (header.MultiPartIndex >= header.MultiPartTotal)
                {
                    // An index at or beyond the total has no slot, such as index 3 of total 3, so
                    // the fragment is rejected as corrupt.
                    return new Instruction(deviceId, new Arguments(Result.DataAssumedCorrupt, null));
                }

                lock (multiPartMessagesLock)
                {
                    List<CommandOptions> multiPartBodies;
                    if (!multiPartMessages.TryGetValue(deviceId, out multiPartBodies))
                    {
                        multiPartBodies = new List<CommandOptions>();
                        multiPartMessages.Add(deviceId, multiPartBodies);
                    }

                    // The first fragment to arrive, whatever its index, creates the slot array
                    // sized by its own MultiPartTotal; later fragments are matched by id only.
                    var multiPart = multiPartBodies.FirstOrDefault(mp => mp.MultiPartId == header.MultiPartId);
                    if (multiPart == null)
                    {
                        multiPart = new CommandOptions(header.MultiPartId, header.MultiPartTotal);
                        multiPartBodies.Add(multiPart);
                    }

                    multiPart.AddBody(header.MultiPartIndex, bodyBytes);

                    if (multiPart.IsComplete)
                    {
                        // Decoded inside the lock, using the contract and operation from the
                        // header of the fragment that completed the message.
                        instruction = ParseBodies(deviceId, contract, operation, multiPart.Bodies);

                        multiPartBodies.Remove<CommandOptions, object>(null, (o, p) => o.MultiPartId == header.MultiPartId);
                        // Dropping the device key once its list is empty keeps finished devices
                        // from holding empty lists.
                        if (!multiPartBodies.Any())
                        {
                            multiPartMessages.Remove(deviceId);
                        }
                    }
                }
            }

            return instruction;
        }
    }
}
