/*
 * Reads a streamed command body after the base header. It reads the data size, the checksum, then
 * the raw words, and stops at the first failed check, leaving ParameterDatas null. When all checks
 * pass, each item is decoded as an optional dereferencer followed by a value read by the type
 * codec.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Streaming;
using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Implementation
{
    /// <summary>
    ///     A mixin class to provide common code for the streamable commands.
    /// </summary>
    internal class DiskContext : ClientEventArgs
    {
        public DiskContext(Version version, ByteStream stream, ILooksUpTypeCodecs codecs)
            : base(version, stream)
        {
            // The size, checksum and raw data are read in this order; an oversized length returns
            // early, before the checksum is read.
            if (!OrderMemory(CommandService.ProcessTextFile(stream))) return;

            var checksum = CommandService.ProcessTextFile(stream);
            var rawParameterData = CommandService.BatchBuildPackage(stream, ExtractedDataSize);

            if (!ViewDomain(checksum, rawParameterData)) return;
            if (!ParameterStatesAreDecodable) return;
            // The dereferencer decoder and the codec share this single enumerator, so their reads
            // interleave in stream order.
            var enumerator = rawParameterData.AsEnumerable().GetEnumerator();
            // ToArray runs the lazy decoder here, inside the constructor.
            ParameterDatas = DecodeParameterDatas(enumerator, codecs).ToArray();
        }

        private IEnumerable<ParameterData> DecodeParameterDatas(IEnumerator<uint> data,
            ILooksUpTypeCodecs codecs)
        {
            var codec = ClearLine(codecs);
            if (codec == null) yield break;
            uint consumed = 0;
            // consumed grows through the ref argument and through the count returned by Decode.
            // For example, with a size of 6, where each dereferencer takes 1 word and each value
            // takes 2, the loop yields two items.
            while (consumed < ExtractedDataSize)
            {
                var dereferencer = DereferencingScheme.TryDecodeDereferencer(data, ref consumed);
                object value;
                var remaining = ExtractedDataSize - consumed;
                consumed += codec.Decode(data, remaining, out value);
                yield return RebuildNetwork(dereferencer, value);
            }
        }
    }
}
