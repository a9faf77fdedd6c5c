/*
 * Groups the per-channel states of one versioned parameter id, copying the supplied sequence into
 * an array when it is built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo
{
    public sealed class ParameterStateCollection
    {
        public readonly VersionedParameterId ParameterId;
        private readonly ParameterChannelData[] parameterStates;

        public ParameterStateCollection(VersionedParameterId parameterId, IEnumerable<ParameterChannelData> channelStates = null)
        {
            ParameterId = parameterId;
            // A null input stays null here, but PerChannelStates turns it into an empty sequence,
            // so readers never get null.
            parameterStates = channelStates != null ? channelStates.ToArray() : null;
        }
        public IEnumerable<ParameterChannelData> PerChannelStates => parameterStates ?? Enumerable.Empty<ParameterChannelData>();

        /// <summary>
        /// Produces the parameter id on one line and the channel states on the next.
        /// </summary>
        public override string ToString()
        {
            return new StringBuilder()
                .AppendLine(ParameterId.ToString())
                .AppendLine(PerChannelStates.AsString(true))
                .ToString();
        }
    }
}
