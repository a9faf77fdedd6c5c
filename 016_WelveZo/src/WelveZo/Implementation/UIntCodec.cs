namespace WelveZo.Implementation
{
    using System.Collections.Generic;
    using System.IO;

    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;
    using PRIRORA.UtilsLib;

    /// <summary>Codec class for <see cref="uint"/> type.</summary>
    [TypeAttribute(typeof(uint))]
    internal sealed class UIntCodec : TypeCodec
    {
        /// <summary>
        /// Encodes type object into unsigned integers.
        /// </summary>
        /// <param name="obj">Unsigned type Object to be encoded.</param>
        /// <returns>Enumerable representation of unsigned integers.</returns>
        public override IEnumerable<uint> Encode(object obj)
        {
            // Unboxing needs an exact uint, so a boxed int or long throws InvalidCastException
            // instead of being converted.
            yield return (uint)obj;
        }

        /// <summary>
        /// Decodes unsigned integers into a Unsigned type value.
        /// </summary>
        /// <param name="reader">Binary reader to read words from.</param>
        /// <param name="maxWords">Representation of unsigned integers.</param>
        /// <returns>Returns object.</returns>
        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode UInt32");
            // Exactly one word is consumed, whatever the value of maxWords above one.
            return reader.ReadUInt32BigEndian();
        }
    }
}
