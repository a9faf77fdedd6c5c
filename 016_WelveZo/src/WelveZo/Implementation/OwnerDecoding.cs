/*
 * Converts an Owner to and from a fixed run of 32-bit words: two for the id, eight for the ASCII
 * name and one for the level, eleven in all. Each part has its own serializer with a word count.
 * OwnerTypeCodec chains them in that order when encoding and reads them back in the same order
 * from a big-endian stream. A name that fails validation makes decoding return null after all
 * eleven words are consumed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    static class OwnerIdSerializer
    {
        public const ushort WordSize = 2;

        public static IEnumerable<uint> Encode(OwnerId value)
        {
            PriroraAssert.Assert(value != null);
            // The upper half comes first, so a value of 0x0000000100000002 yields the words 1 then
            // 2.
            yield return EncodeOwnerIdUpper(value);
            yield return EncodeOwnerIdLower(value);
        }

        static uint EncodeOwnerIdUpper(OwnerId id)
        {
            PriroraAssert.Assert(id != null);
            return (uint) (id.Value >> 32);
        }

        static uint EncodeOwnerIdLower(OwnerId id)
        {
            PriroraAssert.Assert(id != null);
            return (uint) id.Value;
        }
        
        public static OwnerId Decode(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            var data = Enumerable.Range(0, WordSize).Select(i => BinaryReaderHelpers.ReadUInt32BigEndian(reader)).ToArray();
            return DecodeOwnerId(data[0], data[1]);
        }

        public static OwnerId DecodeOwnerId(uint upper, uint lower)
        {
            // Two zero words map to OwnerId.None rather than to a new OwnerId with value zero.
            if (upper == 0 && lower == 0)
                return OwnerId.None;
            else
                return new OwnerId(((ulong)upper << 32) | lower);
        }
    }

    static class OwnerNameSerializer
    {
        public const ushort WordSize = 8;

        public static IEnumerable<uint> Encode(OwnerName value)
        {
            PriroraAssert.Assert(value != null);
            return Enumerable.Range(0, WordSize).Select(i =>
            {
                var wordValue = new byte[4];
                // Word i takes name bytes 4i to 4i+3, so AsciiBytes needs at least 32 bytes or
                // Array.Copy throws.
                Array.Copy(value.AsciiBytes, i*4, wordValue, 0, 4);
                // On a little-endian host, reversing before ToUInt32 makes the first of the four
                // bytes the word's most significant byte.
                Array.Reverse(wordValue);
                return BitConverter.ToUInt32(wordValue, 0);
            });
        }

        public static OwnerName Decode(BinaryReader reader, out byte[] bytes)
        {
            PriroraAssert.Assert(reader != null);
            bytes = Enumerable.Range(0, WordSize).SelectMany(i =>
            {
                var word = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
                // On a little-endian host, GetBytes followed by Reverse undoes the encoder's
                // reversal and gives back the name bytes in their original order.
                return BitConverter.GetBytes(word).Reverse();
            }).ToArray();
            // The raw bytes are still returned through the out parameter when the name is
            // rejected, so the caller can log them.
            if (!OwnerName.BytesDefineValidName(bytes))
                return null;
            
            return new OwnerName(bytes);
        }
    }

    static class OwnerLevelSerializer
    {
        public const ushort WordSize = 1;

        public static IEnumerable<uint> Encode(uint value)
        {
            yield return value;
        }

        public static uint Decode(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            return BinaryReaderHelpers.ReadUInt32BigEndian(reader);
        }
    }

    [TypeAttribute(typeof(Owner))]
    sealed class OwnerTypeCodec : TypeCodec
    {
        private const ushort MinWordSize = OwnerIdSerializer.WordSize + OwnerNameSerializer.WordSize + OwnerLevelSerializer.WordSize;

        private static readonly TraceSource log = new PRIRORA.Severity.SeverityTraceSource("WelveZo.Implementation.Streaming.Ownership.OwnerTypeCodec");

        public override IEnumerable<uint> Encode(object obj)
        {
            var owner = obj as Owner;
            if (owner == null)
                throw new InvalidOperationException();

            return Enumerables.Flatten(OwnerIdSerializer.Encode(owner.Id),
                                       OwnerNameSerializer.Encode(owner.Name),
                                       OwnerLevelSerializer.Encode(owner.Level))
                                       .ToArray();
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(reader != null);

            // maxWords is checked against the fixed eleven-word minimum before anything is read.
            if (maxWords < MinWordSize)
                throw new InvalidOperationException("Insufficient words to decode a " + typeof(Owner));
            
            var ownerId = OwnerIdSerializer.Decode(reader);
            byte[] asciiBytes;
            var ownerName = OwnerNameSerializer.Decode(reader, out asciiBytes);
            // The level is read before the name check, so the reader ends past all eleven words
            // whether or not decoding succeeds.
            var threadid = OwnerLevelSerializer.Decode(reader);
            if (ownerName == null)
            {
                log.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                               "Failed to decode valid owner name from {0}.",
                               asciiBytes.TakeWhile(b => b != 0x00).AsString(false, false, " "));
                return null;
            }
            
            return new Owner(ownerId, ownerName, threadid);
        }
    }
}
