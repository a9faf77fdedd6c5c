/*
 * Request operation under op code 2. ProcessMessage decodes successive parameter requests until
 * the stream ends and returns them as a Get result. BuildMessagePayloads encodes one request per
 * parameter state collection and hands the outputs to the base BuildPayloads.
 */
namespace PRIRORA.WelveZo.Operations
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    using global::WelveZo;

    using PRIRORA.WelveZo.Streaming;

    using DanteFacade.ConMon;

    [Export(typeof(Operation))]
    [OpCode(0x00000002)]
    public sealed class RequestParameterOperation : ParameterOperation
    {
        public override Arguments ProcessMessage(ByteStream byteStream)
        {
            var parameterStates = new List<ParameterStateCollection>();

            while (!byteStream.ReachedEnd)
            {
                using (var decoder = new ParameterRequestDecoder(byteStream))
                {
                    // A single bad checksum discards every request decoded so far and returns only
                    // Result.BadChecksum.
                    if (decoder.FailedChecksum)
                    {
                        return new Arguments(Result.BadChecksum);
                    }

                    parameterStates.Add(decoder.ParameterStates);
                }
            }

            return new Arguments(Result.Get, parameterStates);
        }

        public override MessagePayload[] BuildMessagePayloads(Arguments arguments)
        {
            return this.BuildPayloads(EncodeRequests(arguments));
        }

        /// <summary>
        /// This is a lazy iterator, so the missing-states ArgumentException surfaces when
        /// BuildPayloads starts enumerating, not when this method is called. Each encoder is
        /// disposed only after the consumer has used its output and asked for the next one.
        /// </summary>
        private static IEnumerable<EncoderOutput> EncodeRequests(Arguments arguments)
        {
            var parameterStates = arguments.ParameterStates;
            if (parameterStates == null)
            {
                throw new ArgumentException("Parameters must be provided", nameof(arguments));
            }

            foreach (var parameterState in parameterStates)
            {
                using (var encoder = new CommandService(parameterState.ParameterId))
                {
                    yield return encoder.InsertGroup(parameterState.PerChannelStates);
                }
            }
        }
    }
}
