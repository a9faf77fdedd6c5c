/*
 * Represents the five-word header at the start of each payload: version, multi-part id, part
 * count, part index and action id, in that order. Parse reads it big-endian and returns the same
 * stream, now positioned at the body. ToWords emits the fields in the same order.
 */
using DanteFacade.ConMon;
using PRIRORA.WelveZo.Operations;
using PRIRORA.WelveZo.Streaming;
using System;
using System.Collections.Generic;

namespace WelveZo
{
    internal class MapiHeader
    {
        public const UInt16 HeaderLength = 5;
        public readonly UInt32 Version;
        public readonly UInt32 MultiPartId;         // Id of multi-part, or 0 if not multi-part
        public readonly UInt32 PartCount;  // Expected number of parts, or 0 if not multi-part
        public readonly UInt32 PartIndex;
        public readonly UInt32 ActionId;

        public MapiHeader(uint actionId, UInt32 partIndex, MultiPartMessagingId multiPart, uint version = 1)
        {
            ActionId = actionId;
            this.MultiPartId = multiPart.Id;
            this.PartCount = multiPart.Total;
            PartIndex = partIndex;
            this.Version = version;
        }

        /// <summary>
        /// The multi-part fields stay zero, which makes this a single-part header.
        /// </summary>
        public MapiHeader(uint actionId, uint version = 1)
        {
            ActionId = actionId;
            Version = version;
        }

        private MapiHeader(IEnumerator<byte> byteEnumerator)
        {
            try
            {
                Version = byteEnumerator.ReadUInt32();
                MultiPartId = byteEnumerator.ReadUInt32();
                PartCount = byteEnumerator.ReadUInt32();
                PartIndex = byteEnumerator.ReadUInt32();
                ActionId = byteEnumerator.ReadUInt32();
            }
            catch (ArgumentException e)
            {
                // A short stream is reported as an ArgumentException naming the enumerator, with
                // the original exception kept as the inner one.
                throw new ArgumentException("Enumerator yields insufficient amount of data", nameof(byteEnumerator), e);
            }
        }

        public IEnumerable<uint> ToWords()
        {
            foreach (var value in new[] { Version, MultiPartId, PartCount, PartIndex, ActionId })
                yield return value;
        }

        public static ByteStream Parse(MessagePayload payload, out MapiHeader mapiHeader)
        {
            if (payload.Length < HeaderLength)
            {
                mapiHeader = null;
                // Callers check the header for null, and the returned stream is null as well.
                return null;
            }

            // The stream wraps the whole payload, so after the constructor reads five words it
            // sits at the first body byte.
            var byteEnumerator = new ByteStream(payload.Data, (uint)payload.Length);
            mapiHeader = new MapiHeader(byteEnumerator);
            return byteEnumerator;
        }
    }
}
