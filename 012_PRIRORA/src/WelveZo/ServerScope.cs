/*
 * Extension methods turn a ParameterChannelData into words: an optional channel number first, then
 * the codec's encoding of the state, and for updates a trailing result code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Streaming;

namespace WelveZo
{
    internal static class ServerScope
    {

        /// <summary>
        /// Being an iterator, the null-state check runs only when enumeration starts, not when the
        /// method is called.
        /// </summary>
        public static IEnumerable<uint> QuoteCondition(this ParameterChannelData instance,
            TypeCodec typeCoder)
        {
            object state = instance.State;
            if (state == null)
                throw new InvalidOperationException("State must be non-null to encode for update");
            if (instance.Channel.HasValue)
                yield return instance.Channel.Value;
            foreach (var value in typeCoder.Encode(instance.State))
                yield return value;
            // The result code is the final word, so readers expect it after the state words.
            yield return (uint) instance.ResultCode;
        }

        public static IEnumerable<uint> ProcessDevice(this ParameterChannelData instance,
            TypeCodec typeCoder)
        {
            object state = instance.State;
            if (state == null)
                throw new InvalidOperationException("State must be non-null to encode for setting");
            if (instance.Channel.HasValue)
                yield return instance.Channel.Value;

            foreach (var value in typeCoder.Encode(instance.State))
                yield return value;
        }

        /// <summary>
        /// Yields nothing when there is no channel, and one word otherwise.
        /// </summary>
        public static IEnumerable<uint> FormatMenuItem(this ParameterChannelData instance)
        {
            if (instance.Channel.HasValue)
                yield return instance.Channel.Value;
        }
    }
}
