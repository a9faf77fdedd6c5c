/*
 * Turns message payloads into instructions. It reads a StubSet header from the payload bytes and
 * rejects protocol versions that are not comprehensible, then looks up the operation by opcode.
 * Bodies of single messages are decoded at once. Parts of multi-part messages are buffered per
 * sending device and multi-part id until complete, then decoded as one concatenated body. Decoding
 * walks the parameter headers, checks checksums and groups decoded values by parameter id. The
 * buffer of pending parts is shared by all callers of the one instance and is guarded by a lock.
 */
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Result = PRIRORA.WelveZo.Implementation.Operations.Result;

namespace WelveZo.Implementation
{
	/// <summary>
	/// This is the singleton class that stores up partial messages until we can fully decode them
	/// </summary>
    internal class MessageDecoder
    {
        #region Singleton
        private static readonly Lazy<MessageDecoder> instance = new Lazy<MessageDecoder>(() => new MessageDecoder());

        /// <summary>
        /// This is the instance of the MessageDecoder singleton
        /// </summary>
        public static MessageDecoder Instance { get { return instance.Value; } }

        private MessageDecoder() { }
        #endregion

        #region Private fields
        /// <summary>
        /// Pending parts are keyed by the sending device and then by MultiPartId, so equal ids from
        /// different devices never mix.
        /// </summary>
        private readonly Dictionary<DeviceId, List<MultiPartMessage>> pendingMultiParts = new Dictionary<DeviceId, List<MultiPartMessage>>();
        private readonly object pendingMultiPartsLock = new object();
        #endregion

        #region Public methods
        /// <summary>
        /// Processes the given message
        /// </summary>
        /// <param name="message">The message to be processed</param>
        /// <param name="channel">The channel used for this message</param>
        /// <param name="direction">Indicates whether this is a TX or RX message</param>
        /// <returns>An instruction for how to respond to the given message</returns>
        public Instruction ProcessMessage(RxMessage message, ChannelType channel, ChannelDirection direction)
        {
			#region Assert our inputs
            PriroraAssert.Assert(message != null);
			#endregion
			// The source device id from the message head becomes the key for buffering multi-part
			// bodies.
			return DecodePayload(message.Payload, message.Head.SourceDeviceId, channel, direction);
        }

        /// <summary>
        /// Decodes the given payload, collecting the parts of multi-part messages until all of them have arrived
        /// </summary>
        /// <param name="payload">The payload to be decoded</param>
        /// <param name="deviceId">The device that sent the payload</param>
        /// <param name="channel">The channel used for this message</param>
        /// <param name="direction">Indicates whether this is a TX or RX message</param>
        /// <returns>An instruction, or null while parts of a multi-part message are still missing</returns>
        public Instruction DecodePayload(MessagePayload payload, DeviceId deviceId, ChannelType channel, ChannelDirection direction)
        {
            #region Assert our inputs
            PriroraAssert.Assert(payload != null, "messagePayload is null");
            PriroraAssert.Assert(deviceId != null, "deviceId is null");
            #endregion

            // Building StubSet consumes the header bytes, so stream.Position afterwards marks
            // where the body starts.
            MemoryStream stream = new MemoryStream(payload.Data, false);
            BinaryReader reader = new BinaryReader(stream);
            StubSet header = new StubSet(reader);

            if (!ProtocolVersioning.VersionIsComprehensible(header.ProtocolVersion))
            {
                // An unsupported version still yields an instruction, with no parameters, rather
                // than null.
                return new Instruction(deviceId, new Arguments(Result.UnsupportedProtocolVersion, null));
            }

            Operation operation;
            // The return value is ignored, so operation stays null for an unknown opcode.
            // DecodeParameters then uses Result.None and treats the body as carrying parameter
            // data.
            OperationContainer.Instance.TryGetOperation(header.OpCode, out operation);

            CommsContract contract = new CommsContract(header.ProtocolVersion, header.DeviceContractVersion);
            IEnumerable<byte> body = payload.Data.Skip((int)stream.Position);

            Instruction instruction = null;
            // A total of zero marks a message sent in one piece.
            if (header.MultiPartTotal == 0)
            {
                instruction = DecodeParameters(deviceId, contract, operation, body);
            }
            else
            {
                lock (pendingMultiPartsLock)
                {
                    List<MultiPartMessage> multiParts;
                    if (!pendingMultiParts.TryGetValue(deviceId, out multiParts))
                    {
                        multiParts = new List<MultiPartMessage>();
                        pendingMultiParts.Add(deviceId, multiParts);
                    }

                    MultiPartMessage multiPart = multiParts.FirstOrDefault(part => part.MultiPartId == header.MultiPartId);
                    if (multiPart == null)
                    {
                        // The expected total is taken from whichever part of this id arrives
                        // first.
                        multiPart = new MultiPartMessage(header.MultiPartId, header.MultiPartTotal);
                        multiParts.Add(multiPart);
                    }

                    multiPart.SetBody(header.MultiPartIndex, body);

                    if (multiPart.IsComplete)
                    {
                        // The bodies are joined into one stream in DecodeParameters, so a
                        // parameter may run across a part boundary.
                        instruction = DecodeParameters(deviceId, contract, operation, multiPart.Bodies);
                        // Removing the completed message means a later part reusing the same id
                        // starts a new message.
                        ListExtensions.Remove<MultiPartMessage, object>(multiParts, null, (part, state) => part.MultiPartId == header.MultiPartId);

                        if (!multiParts.Any())
                        {
                            // Empty device entries are dropped so the dictionary only holds
                            // devices with unfinished messages.
                            pendingMultiParts.Remove(deviceId);
                        }
                    }
                }
            }

            return instruction;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gives the one trailing word that follows each value when the operation carries result
        /// codes.
        /// </summary>
        private uint GetResultCodeSizeInWords(Operation operation)
        {
            ParameterOperation parameterOperation = operation as ParameterOperation;
            if (parameterOperation != null && parameterOperation.ContainsResultCode)
            {
                return 1u;
            }
            return 0u;
        }

        /// <summary>
        /// A channel number takes precedence over an ownership domain when the dereferencer has
        /// both.
        /// </summary>
        private ParameterData CreateParameterData(ParameterDereferencer dereferencer, ResultCode resultCode, object value)
        {
            if (dereferencer.ChannelNumber.HasValue)
            {
                return new ParameterChannelData(resultCode, dereferencer.ChannelNumber, value);
            }
            if (dereferencer.OwnershipDomain != null)
            {
                return new OwnershipDomainData(dereferencer.OwnershipDomain, resultCode, value);
            }
            return new ParameterData(resultCode, value);
        }

        /// <summary>
        /// Reads the parameter as big-endian words and then seeks back, so the reader is left where
        /// it started. For example, a size of 3 reads 12 bytes and seeks back 12.
        /// </summary>
        private bool IsChecksumBad(BinaryReader reader, uint sizeInWords, uint expectedChecksum)
        {
            uint[] words = new uint[sizeInWords];
            for (int i = 0; i < sizeInWords; i++)
            {
                words[i] = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
            }

            // Go back to the start of the parameter so that it can be decoded
            reader.BaseStream.Seek(-(long)(sizeInWords * 4u), SeekOrigin.Current);

            return ChecksumCalculator.CalculateChecksum(words) != expectedChecksum;
        }

        private Instruction DecodeParameters(DeviceId deviceId, CommsContract contract, Operation operation, params IEnumerable<byte>[] bodies)
        {
            MemoryStream stream = new MemoryStream(bodies.SelectMany(body => body).ToArray(), false);
            BinaryReader reader = new BinaryReader(stream);

            ParameterOperation parameterOperation = operation as ParameterOperation;
            Result result = parameterOperation != null ? parameterOperation.DefaultResult : Result.None;

            Dictionary<ParameterId, List<ParameterData>> parameters = new Dictionary<ParameterId, List<ParameterData>>();
            // Set once the first update marker has been passed, and never cleared.
            bool afterUpdateMarker = false;

            while (stream.Position < stream.Length)
            {
                ParameterHeader parameterHeader = new ParameterHeader(reader, contract.ProtocolVersion, operation, afterUpdateMarker);

                // A size above this limit ends the whole decode and discards any parameters
                // already read.
                if (parameterHeader.Size > MessagePayload.MaxStaticSizeBytes * 4u * 100u)
                {
                    return new Instruction(deviceId, new Arguments(Result.DataAssumedCorrupt, null));
                }

                // In an Update result, a parameter with the default id marks the point where
                // update parameters begin.
                bool isUpdateMarker = result == Result.Update && parameterHeader.ParameterId == default(ParameterId);
                // Size counts 4-byte words; at position 8 with a size of 5, the parameter ends at
                // byte 28.
                long endOfParameter = stream.Position + parameterHeader.Size * 4u;

                // Checksums are checked for every parameter before the marker and for the marker
                // itself, but not for ordinary parameters after it. A single bad checksum discards
                // everything decoded so far.
                if (!(!isUpdateMarker && afterUpdateMarker) && IsChecksumBad(reader, parameterHeader.Size, parameterHeader.Checksum))
                {
                    return new Instruction(deviceId, new Arguments(Result.BadChecksum, null));
                }

                // A defined id gets a list even when no values are decoded into it, so it still
                // appears in the result.
                if (ParameterIdHelpers.IsDefined(parameterHeader.ParameterId))
                {
                    List<ParameterData> values;
                    if (!parameters.TryGetValue(parameterHeader.ParameterId, out values))
                    {
                        values = new List<ParameterData>();
                        parameters.Add(parameterHeader.ParameterId, values);
                    }

                    // With no known operation, the body is assumed to carry parameter data.
                    if ((parameterOperation?.ContainsParameterData ?? true) && !isUpdateMarker)
                    {
                        TypeCodec codec = TypeCodecLookup.Instance.GetCodec(parameterHeader.ParameterId);

                        // One parameter may hold several values, so decoding repeats until its end
                        // is reached.
                        while (stream.Position < endOfParameter)
                        {
                            ResultCode resultCode = parameterHeader.ResultCode;
                            ParameterDereferencer dereferencer = new ParameterDereferencer(reader, parameterHeader.ParameterId);
                            // This is computed after the dereferencer has read its bytes. With 6
                            // words left and a result code present, the codec gets 5 words.
                            uint sizeInWords = (uint)(endOfParameter - stream.Position) / 4u - GetResultCodeSizeInWords(operation);
                            object value = codec.Decode(reader, sizeInWords);

                            if (parameterOperation?.ContainsResultCode ?? false)
                            {
                                // A trailing result code replaces the one from the parameter
                                // header.
                                resultCode = (ResultCode)BinaryReaderHelpers.ReadUInt32BigEndian(reader);
                            }

                            values.Add(CreateParameterData(dereferencer, resultCode, value));
                        }
                    }
                }
                else
                {
                    // Skip over parameters that are unknown to the vendor
                    reader.BaseStream.Seek(parameterHeader.Size * 4u, SeekOrigin.Current);
                }

                afterUpdateMarker |= isUpdateMarker;
            }

            // Each parameter id in the dictionary becomes one ParameterStateCollection holding its
            // decoded values.
            Arguments arguments = new Arguments(result, parameters.Select(pair => new ParameterStateCollection(pair.Key, pair.Value)))
            {
                CommsContract = contract
            };

            return new Instruction(deviceId, arguments);
        }

        #endregion
    }
}
