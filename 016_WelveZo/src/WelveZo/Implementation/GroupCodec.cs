/*
 * Turns an Owner into a fixed 11-word record and back by delegating each part to a helper:
 * NetworkStream for the id (2 words), OutlineService for the name (8 words) and GroupDictionary
 * for the level (1 word). Decode reads the parts in the same order that Encode writes them, so the
 * two methods must change together.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Type codec supporting serialization of Owner types.
    /// </summary>
    [Type(typeof(Owner))]
    internal sealed class GroupCodec : TypeCodec
    {
        /// <summary>
        /// This is the sum of the helpers' widths: 2 + 8 + 1.
        /// </summary>
        private const ushort WordLength = 11;

        private static readonly TraceSource TraceSource = new SeverityTraceSource(
                                              "WelveZo.Implementation.Streaming.Ownership.OwnerTypeCodec");
        
        public override IEnumerable<uint> Encode(object obj)
        {
            var owner = obj as Owner;
            if (owner == null)
            {
                throw new InvalidOperationException();
            }
            // ToArray runs the helper iterators straight away, so their assertions fail here and
            // not later when the caller enumerates.
            return Enumerables.Flatten(new[]
            {
                NetworkStream.Encode(owner.Id), OutlineService.Encode(owner.Name), GroupDictionary.Encode(owner.Level)
            }).ToArray();
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(reader != null);
            if (maxWords < WordLength)
            {
                throw new InvalidOperationException("Insufficient words to decode a " + typeof(Owner));
            }
            var id = NetworkStream.Decode(reader);
            byte[] nameBytes;
            var name = OutlineService.Decode(reader, out nameBytes);
            var level = GroupDictionary.Decode(reader);
            // All three parts are read before the name is checked, so an invalid name still leaves
            // the reader past the whole record.
            if (name == null)
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to decode valid owner name from {0}.", 
                            nameBytes.TakeWhile(b => b != 0).AsString(false, false, " "));
                return null;
            }
            return new Owner(id, name, level);
        }
    }
}
