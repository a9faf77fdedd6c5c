/*
 * Decodes incoming set-parameter messages into parameter state collections and encodes outgoing
 * ones into message payloads. On input, parameter sets are read back to back until the stream
 * ends, and the first set that fails its checksum rejects the whole message. On output, the
 * per-channel states go to a parameter set encoder, which switches to multi-parameter output when
 * any channel entry carries no state.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.WelveZo.Streaming;

namespace PRIRORA.WelveZo.Operations
{
    /// <summary>
    /// Exported through MEF as an Operation and tagged with op code 1.
    /// </summary>
    [Export(typeof(Operation))]
    [OpCode(1)]
    public sealed class SetParameterOperation : ParameterOperation
    {
        public override Arguments ProcessMessage(ByteStream byteStream)
        {
            var parameterStateCollections = new List<ParameterStateCollection>();

            // An empty stream skips the loop and returns Result.Set with an empty list.
            while (!byteStream.ReachedEnd)
            {
                using (var messageDecoder = new ParameterSetDecoder(byteStream, TypeCodecLookup))
                {
                    // Sets decoded before the bad one are discarded along with it.
                    if (messageDecoder.FailedChecksum)
                    {
                        return new Arguments(Result.BadChecksum, null);
                    }
                    parameterStateCollections.Add(messageDecoder.ParameterStates);
                }
            }
            return new Arguments(Result.Set, parameterStateCollections);
        }

        public override MessagePayload[] BuildMessagePayloads(Arguments arguments)
        {
            return BuildPayloads(PublishDirectory(arguments));
        }

        private IEnumerable<EncoderOutput> PublishDirectory(Arguments activePath)
        {
            // Because this is an iterator, the encoder is created only when enumeration starts and
            // is disposed when it finishes or the enumerator is disposed; the per-channel states
            // are enumerated twice, once for the flag and once to encode.
            using (var encoder = new ParameterSetEncoder
            {
                MultiParameterOutput = ReduceStore(activePath.ParameterStateCollection).Any(SplitBuilder)
            })
            {
                var encoderOutput = encoder.Encode(ReduceStore(activePath.ParameterStateCollection), TypeCodecLookup);
                foreach (var message in encoderOutput)
                {
                    yield return message;
                }
            }
        }

        private static IEnumerable<ParameterChannelData> ReduceStore(ParameterStateCollection activePath)
        {
            return activePath.PerChannelStates;
        }

        private static bool SplitBuilder(ParameterChannelData activePath)
        {
            return activePath.State == null;
        }
    }
}
