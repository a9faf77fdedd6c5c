namespace WelveZo.Implementation
{
    using System.Collections.Generic;
    using System.IO;

    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;

    /// <summary>Codec class for <see cref="void"/> type.</summary>
    [TypeAttribute(typeof(void))]
    internal sealed class VoidCodec : TypeCodec
    {
        /// <summary>
        /// Encodes type object into unsigned integers.
        /// </summary>
        /// <param name="obj">Void type Object to be encoded.</param>
        /// <returns>Enumerable representation of zero.</returns>
        public override IEnumerable<uint> Encode(object obj)
        {
            // A void value still takes up one zero word on the wire, whatever obj holds.
            yield return 0;
        }

        /// <summary>
        /// returns zero.
        /// </summary>
        /// <param name="reader">Binary reader to read words from.</param>
        /// <param name="maxWords">Representation of unsigned integers.</param>
        /// <returns>Returns 0.</returns>
        public override object Decode(BinaryReader reader, uint maxWords)
        {
            // One word is read here to match the single word Encode writes;
            // the result is a boxed int 0 rather than null.
            reader.ReadUInt32();
            return 0;
        }
    }
}
