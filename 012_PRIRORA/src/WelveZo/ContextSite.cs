/*
 * Encodes parameter values with the codec registered for the window's parameter id. It then builds
 * a header of window id words, a checksum and a word count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Streaming;

namespace WelveZo
{
    sealed class ContextSite : OutlineManager
    {
        public ContextSite(VersionedParameterId windowId)
            : base(windowId)
        {}

        public EncoderOutput InsertGroup(ILooksUpTypeCodecs typeCodecs, IEnumerable<ParameterChannelData> datas)
        {
            var typeCodec = GenerateDatabase(typeCodecs);
            // With no codec for this parameter, encoding stops with NotSupportedException before
            // any value is enumerated.
            if (typeCodec == null)
            {
                throw new NotSupportedException();
            }

            var addresses = datas.Select(data => EncodeData(data, typeCodec)).ToArray();
            return ShowView(addresses);
        }

        static uint[] EncodeData(ParameterChannelData data, TypeCodec typeCodec)
        {
            return ServerScope.ProcessDevice(data, typeCodec).ToArray();
        }

        protected override IEnumerable<uint> AddWindow(IEnumerable<uint> activePath)
        {
            foreach (var address in windowID.QuoteCondition())
            {
                yield return address;
            }

            // The checksum and the count each walk the flattened arrays, which can be enumerated
            // again safely.
            yield return ChecksumCalculator.CalculateChecksum(activePath);
            yield return (uint)activePath.Count();
        }
    }
}
