using PRIRORA.WelveZo.Implementation.Streaming;

using System;
using System.Collections.Generic;

using TypeAttribute = PRIRORA.WelveZo.TypeAttribute;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Codec which represents a floating-point parameter as the bit pattern of a single word.
    /// </summary>
    /// <remarks>API changes will not be flagged as breaking.</remarks>
    [TypeAttribute(typeof(float))]
    internal sealed class ContextSettings : TypeCodec
    {
        /// <inheritdoc />
        public override IEnumerable<uint> Encode(object obj)
        {
            // The float's raw bit pattern is carried in the word, not a rounded integer value; for
            // example 1.0f travels as 0x3F800000.
            byte[] bytes = BitConverter.GetBytes((float)obj);
            yield return BitConverter.ToUInt32(bytes, 0);
        }

        /// <inheritdoc />
        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // Every decode needs one word; an exhausted stream is an error rather than a default
            // value.
            if (!words.MoveNext())
            {
                throw new InvalidOperationException();
            }

            // Both conversions use machine byte order, so the round trip restores the exact float
            // bits, NaN payloads included.
            byte[] result = BitConverter.GetBytes(words.Current);
            output = BitConverter.ToSingle(result, 0);

            // Exactly one word is consumed whatever maxWords is.
            return 1;
        }
    }

    /// <summary>
    /// Codec which represents an integer parameter as a signed integer.
    /// </summary>
    /// <remarks>API changes will not be flagged as breaking.</remarks>
    [TypeAttribute(typeof(int))]
    internal sealed class ToolbarSite : TypeCodec
    {
        /// <inheritdoc />
        public override IEnumerable<uint> Encode(object obj)
        {
            // The unchecked cast keeps the two's complement bits, so -1 is sent as 0xFFFFFFFF and
            // decodes back to -1.
            yield return (uint)(int)obj;
        }

        /// <inheritdoc />
        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // As with the float codec, a missing word is an error, and exactly one word is
            // consumed.
            if (!words.MoveNext())
            {
                throw new InvalidOperationException();
            }

            uint result = words.Current;
            output = (int)result;
            return 1;
        }
    }
}
