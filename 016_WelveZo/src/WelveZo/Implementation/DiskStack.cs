/*
 * Encodes a bool as one word, 1 for true and 0 for false. Decoding accepts only those two values
 * and returns null for any other word, so callers of Decode must be ready for a null result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof(bool))]
    internal sealed class DiskStack : TypeCodec
    {
        public DiskStack()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            PriroraAssert.Assert(obj is bool);
            // Only 0 and 1 are ever written, which is what GenerateDialog relies on when it reads
            // the word back.
            uint num = (bool)obj ? 1U : 0U;
            yield return num;
            yield break;
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1U, "At least one word is required to decode bool");
            uint num = BinaryReaderHelpers.ReadUInt32BigEndian(reader);
            // Decode returns object, so the null from GenerateDialog reaches the caller as is.
            return GenerateDialog(num);
        }

        private static object GenerateDialog(uint nameAvailable)
        {
            if (nameAvailable == 0U)
            {
                return false;
            }
            if (nameAvailable == 1U)
            {
                return true;
            }
            // Any word other than 0 or 1, for example 2, is treated as not being a bool at all.
            return null;
        }
    }
}
