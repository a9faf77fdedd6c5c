/*
 * Decodes one parameter set from a byte stream. The base reads the parameter id, then the
 * constructor reads a word count, a checksum and that many words. When the checksum matches, the
 * words are split into channel entries with the parameter's type codec.
 */
using System.Collections.Generic;
using System.Linq;

using WelveZo;
using PRIRORA.WelveZo.Streaming;

namespace PRIRORA.WelveZo.Streaming
{
    public class ParameterSetDecoder : ParameterDecoder
    {
        readonly uint count;

        public ParameterSetDecoder(IEnumerator<byte> bytes, ILooksUpTypeCodecs typeCodecs)
            : base(VersionedParameterId.ProcessDevice(bytes))
        {
            this.count = ConfigEventArgs.FormatMenuItem(bytes);

            var packageId = ConfigEventArgs.FormatMenuItem(bytes);
            var words = ConfigEventArgs.AddComponent(bytes, count);
            var expected = ChecksumCalculator.CalculateChecksum(words);

            // On a mismatch, ParameterChannelDatas stays unassigned and no channel is decoded.
            if (expected != packageId)
            {
                FailedChecksum = true;
                return;
            }
            var stream = words.AsEnumerable().GetEnumerator();
            // ToArray forces the lazy iterator to run here, so decoding finishes inside the
            // constructor.
            ParameterChannelDatas = DecodeChannels(stream, typeCodecs).ToArray();
        }

        IEnumerable<ParameterChannelData> DecodeChannels(IEnumerator<uint> words, ILooksUpTypeCodecs typeCodecs)
        {
            var typeCodec = GetTypeCodec(typeCodecs);
            if (typeCodec != null)
            {
                // pos counts consumed words: each channel number and then each codec value advance
                // it. If each takes one word, a count of 4 gives two entries.
                for (var pos = 0u; pos < count;)
                {
                    var instance = TryDecodeOneChannelNumber(words, ref pos);
                    var maxWords = count - pos;
                    object data;
                    pos += typeCodec.Decode(words, maxWords, out data);
                    yield return  new ParameterChannelData(instance, data, ResultCode.Ok);
                }
            }
        }
    }
}
