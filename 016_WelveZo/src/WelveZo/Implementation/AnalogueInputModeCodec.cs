/*
 * Codec registered for AnalogueInputMode that writes the enum as one word holding its numeric
 * value and reads it back from one big-endian 32-bit word.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [TypeAttribute(typeof(AnalogueInputMode))]
    internal sealed class AnalogueInputModeCodec : TypeCodec
    {
        public AnalogueInputModeCodec()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            PriroraAssert.Assert(obj is AnalogueInputMode);
            yield return (uint) (AnalogueInputMode) obj;
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1u,
                "At least one word is required to decode " + typeof (AnalogueInputMode));
            // A word that matches no member still casts to AnalogueInputMode and keeps that
            // number.
            return (AnalogueInputMode) reader.ReadUInt32BigEndian();
        }
    }
}
