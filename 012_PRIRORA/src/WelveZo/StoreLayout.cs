/*
 * Encodes a parameter's channel data into words with the type codec found for the parameter. It
 * also builds the header that precedes the data: the versioned id, the data length, a checksum
 * over the data and the result code. The result code starts as Ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Streaming;

namespace WelveZo
{
    internal sealed class StoreLayout : OutlineManager
    {
        private ResultCode parameterResultCode;

        public ResultCode ParameterResultCode { get => parameterResultCode; set => parameterResultCode = value; }

        public StoreLayout(VersionedParameterId parameterId) : base(parameterId)
        {
            ParameterResultCode = (ResultCode.Ok);
        }

        public const ResultCode urlHandle = (ResultCode.Ok);

        public EncoderOutput InsertGroup(ILooksUpTypeCodecs activePath, IEnumerable<ParameterChannelData> optionsPosition)
        {
            var channelEncoder = new StoreLayout.ChannelDataEncoder
            {
                typeCodec = GenerateDatabase(activePath),
            };
            if (channelEncoder.typeCodec == null)
            {
                // Thrown when no codec is available for this parameter, rather than producing
                // empty or partial output.
                throw new NotSupportedException();
            }
            var channelDataBytes = optionsPosition.Select(channelEncoder.EncodeChannelData).ToArray();
            return ShowView(channelDataBytes);
        }

        private sealed class ChannelDataEncoder
        {
            public TypeCodec typeCodec;

            public  uint[] EncodeChannelData(ParameterChannelData channelData)
            {
                return channelData.QuoteCondition(this.typeCodec).ToArray();
            }
        }
        /// <summary>
        /// The data sequence is enumerated twice, once for the length and once for the checksum, so
        /// it must yield the same words each time.
        /// </summary>
        protected override IEnumerable<uint> AddWindow(IEnumerable<uint> activePath)
        {
            // writes the versioned parameter id
            var idWords = this.windowID.QuoteCondition();
            using (var enumerator = idWords.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var word = enumerator.Current;
                    yield return word;
                }
            }
            // writes the data length
            yield return (uint)activePath.Count();
            // writes the checksum
            yield return ChecksumCalculator.CalculateChecksum(activePath);
            // writes the result code
            yield return (uint)ParameterResultCode;
            yield break;
        }
    }
}
