/*
 * Encodes an AnalogueInputMode as one word holding its numeric value, and casts a word back into
 * that enum when decoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof(AnalogueInputMode))]
    internal sealed class OutlineType : TypeCodec
    {
        public OutlineType()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            PriroraAssert.Assert(obj is AnalogueInputMode);
            var analogueInputMode = (AnalogueInputMode)obj;
            // Writes the enum's underlying number, so a member with value 2 becomes the word 2.
            yield return (uint)analogueInputMode;
            yield break;
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1U, "At least one word is required to decode " + typeof(AnalogueInputMode));
            // The cast accepts any word without checking, so a number that names no member still
            // comes back as an AnalogueInputMode holding that number.
            return (AnalogueInputMode)(int)BinaryReaderHelpers.ReadUInt32BigEndian(reader);
        }
    }
}
