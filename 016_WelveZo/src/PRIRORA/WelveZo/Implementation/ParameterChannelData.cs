/*
 * Parameter data that may be tied to a channel number. When a channel is set, component IDs
 * include it; otherwise they fall back to the base parameter-only ID. Both constructors default
 * channel and state to null, and one also takes an explicit result code.
 */
using System;
using System.Text;

namespace PRIRORA.WelveZo.Implementation
{
    public class ParameterChannelData : ParameterData
    {
        private readonly Nullable<uint> channel;

        public ParameterChannelData(Nullable<uint> channel = null, object state = null) : base(state)
        {
            this.channel = channel;
        }

        public ParameterChannelData(ResultCode resultCode, Nullable<uint> channel = null, object state = null)
            : base(resultCode, state)
        {
            this.channel = channel;
        }

        public Nullable<uint> Channel
        {
            get { return channel; }
        }

        public override ComponentId BuildComponentId(ParameterId parameterId)
        {
            // Example: Channel = 3 gives ComponentId(parameterId, 3), while Channel = null gives
            // the plain ComponentId(parameterId) from ParameterData.
            if (!Channel.HasValue) return base.BuildComponentId(parameterId);
            return new ComponentId(parameterId, Channel.Value);
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // With no channel, the text starts directly with the state part or is empty.
            if (Channel.HasValue) builder.Append("Ch: ").Append(Channel.Value);
            if (null != State) builder.Append(" [").Append(State).Append("]");
            if (ResultCode.Success != ResultCode) builder.Append("[Result: ").Append(ResultCode).Append("]");
            return builder.ToString();
        }
    }
}
