namespace WelveZo.Implementation
{
    using System.Collections.Generic;
    using System.IO;

    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;
    using PRIRORA.UtilsLib;

    /// <summary>Codec class for <see cref="int"/> type.</summary>
    [TypeAttribute(typeof(int))]
    internal sealed class IntCodec : TypeCodec
    {
        /// <summary>
        /// Encodes type object into unsigned integers.
        /// </summary>
        /// <param name="obj">Object to be encoded.</param>
        /// <returns>Enumerable representation of unsigned integers.</returns>
        public override IEnumerable<uint> Encode(object obj)
        {
            // The bit pattern is reinterpreted and not range-checked, so -1 goes on the wire as
            // 0xFFFFFFFF; a boxed value that is not an int throws InvalidCastException.
            yield return (uint)(int)obj;
        }

        /// <summary>
        /// Decodes unsigned integers into a Int type value.
        /// </summary>
        /// <param name="reader">Binary reader to read words from.</param>
        /// <param name="maxWords">Representation of unsigned integers.</param>
        /// <returns>Returns object.</returns>
        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode int");
            // The unchecked cast reverses Encode, so the word 0xFFFFFFFF decodes back to -1.
            return (int)reader.ReadUInt32BigEndian();
        }
    }
}
