/*
 * Update operation under op code 3. ProcessMessage decodes update blocks until the stream ends,
 * keeping the last state collection per parameter id and switching later blocks into bulk-status
 * decoding. BuildMessagePayloads passes encoded updates to the base BuildPayloads.
 */
namespace PRIRORA.WelveZo.Operations
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    using global::WelveZo;

    using UtilsLib;
    using PRIRORA.WelveZo.Streaming;

    using DanteFacade.ConMon;

    [Export(typeof(Operation))]
    [OpCode(0x3)]
    public sealed partial class UpdateParameterOperation : ParameterOperation
    {
        public override Arguments ProcessMessage(ByteStream byteStream)
        {
            var statesById = new Dictionary<ParameterId, ParameterStateCollection>();
            bool isBulkStatus = false;
            while (!byteStream.ReachedEnd)
            {
                using (var decoder = new ParameterUpdateDecoder(byteStream, this.TypeCodecLookup, isBulkStatus: isBulkStatus))
                {
                    if (decoder.FailedChecksum)
                    {
                        return new Arguments(Result.BadChecksum);
                    }
                    var parameterStates = decoder.ParameterStates;
                    // Keyed by the ParameterId inside the collection's id, so a later block for
                    // the same id replaces the earlier one.
                    statesById[parameterStates.ParameterId.ParameterId] = parameterStates;
                    // The flag stays set and applies from the next block onward: if block 2 of 3
                    // marks the start, blocks 1 and 2 decode with false and block 3 with true.
                    if (decoder.MarksStartOfBulkStatus)
                    {
                        isBulkStatus = true;
                    }
                }
            }

            return new Arguments(Result.Update, statesById.Values);
        }

        public override MessagePayload[] BuildMessagePayloads(Arguments arguments)
        {
            return this.BuildPayloads(this.EncodeUpdates(arguments));
        }

        private static IEnumerable<ParameterChannelData> GetPerChannelStates(ParameterStateCollection parameterStates) => parameterStates.PerChannelStates;

        /// <summary>
        /// True when a channel carries no state value.
        /// </summary>
        private static bool HasNoState(ParameterChannelData channelData) => channelData.State == null;
    }
}
