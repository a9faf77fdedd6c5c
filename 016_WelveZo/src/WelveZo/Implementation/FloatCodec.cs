namespace WelveZo.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;
    using PRIRORA.UtilsLib;

    /// <summary>Codec class for <see cref="float"/> type.</summary>
    [TypeAttribute(typeof(float))]
    internal sealed class FloatCodec : TypeCodec
    {
        /// <summary>
        /// Encodes type object into unsigned integers.
        /// </summary>
        /// <param name="obj">Float type Object to be encoded.</param>
        /// <returns>Enumerable representation of unsigned integers.</returns>
        public override IEnumerable<uint> Encode(object obj)
        {
            PriroraAssert.Assert(obj is float);
            // The float's raw IEEE 754 bits are reinterpreted as a word rather than converted
            // numerically, so 1.0f is yielded as 0x3F800000 and not as 1.
            byte[] bytes = BitConverter.GetBytes((float)obj);
            yield return BitConverter.ToUInt32(bytes, 0);
        }

        /// <summary>
        /// Decodes unsigned integers into a Float type value.
        /// </summary>
        /// <param name="reader">Binary reader to read words from.</param>
        /// <param name="maxWords">Representation of unsigned integers.</param>
        /// <returns>Returns object.</returns>
        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode float");
            // The big-endian word is turned back into bytes in machine order, and those bytes are
            // read as a float, which mirrors Encode so that the bit pattern survives a round trip.
            return BitConverter.ToSingle(BitConverter.GetBytes(reader.ReadUInt32BigEndian()), 0);
        }
    }
}
