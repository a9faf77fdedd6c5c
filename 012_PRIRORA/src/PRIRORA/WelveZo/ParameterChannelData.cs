/*
 * Holds one channel's parameter value and result code as read-only fields, with a short text form.
 */
using System.Text;

namespace PRIRORA.WelveZo
{
    public class ParameterChannelData
    {
        /// <summary>
        /// The extension conversions treat a null channel and channel 0 as the same component.
        /// </summary>
        public readonly uint? Channel;
        public readonly object State;
        public readonly ResultCode ResultCode;
   
        public ParameterChannelData(uint? channel = null, object state = null, ResultCode resultCode = ResultCode.Ok)
        {
            Channel = channel;            
            State = state;
            ResultCode = resultCode;
        }

        /// <summary>
        /// Channel 3, state "On" and Ok give "Ch: 3 [On]"; without a channel the text starts with a
        /// space, as " [On]".
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            if (Channel != null)
            {
                builder.Append("Ch: ").Append(Channel.Value);
            }
            if (State != null)
            {
                builder.Append(" [").Append(State).Append("]");
            }
            if (ResultCode != ResultCode.Ok)
            {
                builder.Append("[Result: ").Append(ResultCode).Append("]");
            }
            return builder.ToString();
        }
    }
}
