/*
 * Codec registered for bool that writes true as 1 and false as 0 in a single word, and decodes one
 * big-endian word back.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof (bool))]
    internal sealed class BoolCodec : TypeCodec
    {
        public BoolCodec()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            PriroraAssert.Assert(obj is bool);
            yield return (bool) obj ? 1u : 0u;
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1u, "At least one word is required to decode bool");
            return FromWord(reader.ReadUInt32BigEndian());
        }

        /// <summary>
        /// Only 0 and 1 map to a bool. Any other word, such as 2, decodes to null, so callers must
        /// handle a null result.
        /// </summary>
        private static object FromWord(uint word)
        {
            switch (word)
            {
                case 0U:
                    return false;
                case 1U:
                    return true;
                default:
                    return null;
            }
        }
    }
}
