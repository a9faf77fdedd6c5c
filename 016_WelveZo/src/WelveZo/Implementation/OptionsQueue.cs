/*
 * Turns received message payloads into Instruction results that carry data for each parameter.
 * HandlePayload parses the header with StreamTable and rejects protocol versions the consumer
 * cannot read. It then either decodes a single-part body at once, or buffers parts per device and
 * multipart id until the set is complete. The private Instruction method walks the joined body
 * entry by entry, checking checksums, decoding values with a codec for each parameter and grouping
 * them by ParameterId. Buffered parts live in the shared devices dictionary, which is only touched
 * under hctLock.
 */
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Operations = PRIRORA.WelveZo.Implementation.Operations;
using Streaming = PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Reviewed. Suppression is OK here.")]
    internal class OptionsQueue
    {
        /// <summary>
        /// Pending multipart reassemblies, keyed by the sending device, with one DeviceHelper per
        /// MultiPartId still incomplete; finished collections are removed, and a device key is
        /// dropped once its list empties.
        /// </summary>
        private readonly Dictionary<DeviceId, List<DeviceHelper>> devices = new Dictionary<DeviceId, List<DeviceHelper>>();
        /// <summary>
        /// Guards every read and write of devices, since HandlePayload can be called concurrently
        /// on the shared instance.
        /// </summary>
        private readonly object hctLock = new object();

        private OptionsQueue()
        { }

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the single instance once, even if several
        /// threads read Instance together.
        /// </summary>
        private static readonly Lazy<OptionsQueue> instance = new Lazy<OptionsQueue>(() => new OptionsQueue());

        public static OptionsQueue Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Unwraps a received message and passes its payload and source device id to HandlePayload;
        /// the result is null while a multipart message is still incomplete.
        /// </summary>
        public Instruction HandleMessage(RxMessage message, ChannelType channelType, ChannelDirection direction)
        {
            PriroraAssert.Assert(message != null);

            return this.HandlePayload(message.Body.Payload, message.Head.SourceDeviceId, channelType, direction);
        }

        /// <summary>
        /// Number of trailing words each value carries for a result code: 1 when the operation is a
        /// ParameterOperation whose ContainsResultCode is set, otherwise 0, including for a null or
        /// non-parameter operation.
        /// </summary>
        private uint parameterUpdateEntrySize(Operations.Operation command)
        {
            Operations.ParameterOperation paramOp = command as Operations.ParameterOperation;
            if (!(paramOp?.ContainsResultCode ?? false))
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Picks the data shape from the dereferencer: a channel number wins over an ownership
        /// domain, and with neither a plain ParameterData is built.
        /// </summary>
        private ParameterData Create(Streaming.ParameterDereferencer deref, ResultCode resultCode, object data)
        {
            if (deref.ChannelNumber.HasValue)
            {
                return new ParameterChannelData(resultCode, deref.ChannelNumber, data);
            }
            else if (deref.OwnershipDomain != null)
            {
                return new OwnershipDomainData(deref.OwnershipDomain, resultCode, data);
            }
            else
            {
                return new ParameterData(resultCode, data);
            }
        }

        /// <summary>
        /// Reads size big-endian words, then rewinds the reader to where it began so the caller can
        /// decode the same words again. Returns true when the value ControlScope.SplitToolbox
        /// computes over those words differs from expectedChecksum; callers treat true as a failed
        /// check.
        /// </summary>
        private bool Validate(BinaryReader reader, uint size, uint expectedChecksum)
        {
            // Perform checksum validaton.
            uint[] contents = new uint[size];
            for (int i = 0; i < size; i++)
            {
                contents[i] = (uint)reader.ReadUInt32BigEndian();
            }

            // Seek back to the start of the entry.
            reader.BaseStream.Seek(-(size * 4), SeekOrigin.Current);

            return !(ControlScope.SplitToolbox(contents) == expectedChecksum);
        }

        /// <summary>
        /// Decodes the joined bodies as a sequence of entries, each an AssemblySet header followed
        /// by Size words. An oversized entry or a failed checksum abandons the whole body and
        /// returns only an error result. Otherwise all collected values are returned with the
        /// operation's default result and the comms contract.
        /// </summary>
        private Instruction Instruction(
            DeviceId deviceId,
            CommsContract commsContract,
            Operations.Operation operation,
            params IEnumerable<byte>[] bodies)
        {
            // Concatenates the bodies in the order supplied, so one entry may span the boundary
            // between two parts.
            MemoryStream stream = new MemoryStream(bodies.SelectMany((x) => x).ToArray(), false);
            BinaryReader reader = new BinaryReader(stream);

            Operations.ParameterOperation parameterOp = operation as Operations.ParameterOperation;
            // Non-parameter or null operations start from result 0; parameter operations start
            // from their DefaultResult, which becomes the result of the returned arguments.
            Operations.Result resultCode = (Operations.Result)(parameterOp is Operations.ParameterOperation ? parameterOp.DefaultResult : 0);

            // Collect values.
            Dictionary<ParameterId, List<ParameterData>> contents = new Dictionary<ParameterId, List<ParameterData>>();
            // Becomes true after the first update entry; from then on only further update entries
            // have their checksums checked.
            bool updateEncountered = false;

            while (stream.Position < stream.Length)
            {
                // Reads the entry header; updateEncountered is passed so parsing can depend on
                // whether an update entry has already been seen.
                AssemblySet entry = new AssemblySet(reader, commsContract.ProtocolVersion, operation, updateEncountered);
                // Size is in 32-bit words; an entry larger than 400 times
                // MessagePayload.MaxStaticSizeBytes words is reported as corrupt before anything
                // in its body is read.
                if (entry.Size > MessagePayload.MaxStaticSizeBytes * 4 * 100)
                {
                    return new Instruction(deviceId, new Operations.Arguments(Operations.Result.DataAssumedCorrupt, null));
                }

                // An update entry is one with the default ParameterId, recognised only when the
                // operation's default result is Update.
                bool isUpdateEntry = resultCode == Operations.Result.Update && (entry.ParameterId == default(ParameterId));

                // Byte offset just past this entry's body, taken before any value is read; it
                // bounds the inner read loop.
                long afterEntry = stream.Position + (entry.Size * 4);

                // Validate checksum.
                if (isUpdateEntry || !updateEncountered)
                {
                    // Validate leaves the stream position unchanged, so decoding below starts at
                    // the body's first word.
                    if (this.Validate(reader, entry.Size, entry.Checksum))
                    {
                        return new Instruction(deviceId, new Operations.Arguments(Operations.Result.BadChecksum, null));
                    }
                }

                // If we understand the opcode, proceed as usual.
                if (entry.ParameterId.IsDefined())
                {
                    List<ParameterData> datas;
                    // Several entries with the same ParameterId append to one shared list rather
                    // than replacing each other.
                    if (!contents.TryGetValue(entry.ParameterId, out datas))
                    {
                        datas = new List<ParameterData>();
                        contents.Add(entry.ParameterId, datas);
                    }

                    // If the operation supports parameter data, then we'll record the items we've got here.
                    if (((operation as Operations.ParameterOperation)?.ContainsParameterData ?? true) && !isUpdateEntry)
                    {
                        // Get the codec.
                        Streaming.TypeCodec codec = BitmapType.PrintEditor.ClearServer(entry.ParameterId);

                        // Read values.
                        while (stream.Position < afterEntry)
                        {
                            // Work out the result code: information taken from the entry body takes
                            // precedence over any other information.
                            ResultCode result = entry.ResultCode;

                            // Get the deref.
                            Streaming.ParameterDereferencer deref = new Streaming.ParameterDereferencer(reader, entry.ParameterId);

                            // remainingWords is the words left in the entry minus the trailing
                            // result code: with 12 bytes left and ContainsResultCode set, 12 / 4 =
                            // 3 and 3 - 1 = 2 words go to the codec. Each pass reads one
                            // dereferencer, one value and possibly one result code, repeating
                            // until afterEntry is reached.
                            object value = null;
                            // Calculate the number of remaining words.
                            uint remainingWords = ((uint)(afterEntry - stream.Position) / 4) - this.parameterUpdateEntrySize(operation);

                            // Read the value associated with the entry.
                            value = codec.Decode(reader, remainingWords);

                            // Handle parameter include
                            if ((operation as Operations.ParameterOperation)?.ContainsResultCode ?? false)
                            {
                                // A result code stored after the value overrides the entry
                                // header's code for this value only.
                                result = (ResultCode)(int)reader.ReadUInt32BigEndian();
                            }

                            datas.Add(this.Create(deref, result, value));
                        }
                    }
                }
                else
                {
                    // Otherwise simply seek past.
                    reader.BaseStream.Seek(entry.Size * 4, SeekOrigin.Current);
                }

                // Set after the checksum decision, so an update entry is itself checked even
                // though it is the one that sets the flag.
                updateEncountered |= isUpdateEntry;
            }

            // Get result code.
            Operations.Arguments args = new Operations.Arguments(resultCode, contents.Select(
                (x) => new ParameterStateCollection(x.Key, x.Value))) { CommsContract = commsContract };

            return new Instruction(deviceId, args);
        }

        /// <summary>
        /// Returns null when the payload is one part of a multipart message that is not yet
        /// complete, and an error-only instruction when the protocol version is not comprehensible.
        /// </summary>
        public Instruction HandlePayload(MessagePayload message, DeviceId deviceId, ChannelType channelType, ChannelDirection direction)
        {
            PriroraAssert.Assert(message != null, "messagePayload is null");
            PriroraAssert.Assert(deviceId != null, "deviceId is null");

            // Header words are read from this stream; its position afterwards marks where the body
            // starts.
            MemoryStream stream = new MemoryStream(message.Data, false);
            BinaryReader reader = new BinaryReader(stream);

            // Header details.
            StreamTable header = new StreamTable(reader);

            // Make sure the consumer understands the protocol version.
            if (!ProtocolVersioning.VersionIsComprehensible(header.ProtocolVersion))
            {
                return new Instruction(deviceId, new Operations.Arguments(Operations.Result.UnsupportedProtocolVersion, null));
            }

            // Only interested in the parameter data.
            Operations.Operation operation;
            // Whether the opcode was found is not checked; if operation ends up null, the as-casts
            // in Instruction make it read values as present and start from result 0.
            Operations.OperationContainer.Instance.TryGetOperation(header.OpCode, out operation);

            // Create a comms context.
            CommsContract commsContract = new CommsContract(header.ProtocolVersion, header.DeviceContractVersion);

            // Isolate payload body.
            IEnumerable<byte> instructionBytes = message.Data.Skip((int)stream.Position);

            Instruction returnMessage = null;
            // A MultiPartTotal of 0 marks a self-contained message, decoded immediately without
            // touching shared state.
            if (header.MultiPartTotal == 0)
            {
                returnMessage = this.Instruction(deviceId, commsContract, operation, instructionBytes);
            }
            else
            {
                // The completed set is also decoded inside the lock, so parts from other devices
                // wait until that decoding finishes.
                lock (this.hctLock)
                {
                    List<DeviceHelper> collections;
                    if (!this.devices.TryGetValue(deviceId, out collections))
                    {
                        collections = new List<DeviceHelper>();
                        this.devices.Add(deviceId, collections);
                    }

                    // Find the collection which corresponds to this partial message.
                    DeviceHelper collection = collections.FirstOrDefault((x) => x.MultiPartId == header.MultiPartId);
                    // The first part seen for a MultiPartId, whatever its index, creates the
                    // collection sized from that part's MultiPartTotal.
                    if (collection == null)
                    {
                        collection = new DeviceHelper(header.MultiPartId, header.MultiPartTotal);
                        collections.Add(collection);
                    }

                    // Update the collection.
                    collection.PrintEditor(header.MultiPartIndex, instructionBytes);

                    // Check completion status.
                    if (collection.UncheckGroup)
                    {
                        // Bodies are decoded only once UncheckGroup reports the collection
                        // complete; until then returnMessage stays null.
                        returnMessage = this.Instruction(deviceId, commsContract, operation, collection.Bodies);

                        // Remove our record of this collection.
                        collections.Remove((object)null, (x, _) => x.MultiPartId == header.MultiPartId);

                        // Remove the parent device if require.
                        if (!collections.Any())
                        {
                            // Dropping empty device lists keeps devices from accumulating ids that
                            // have nothing pending.
                            this.devices.Remove(deviceId);
                        }
                    }
                }
            }

            return returnMessage;
        }
    }
}
