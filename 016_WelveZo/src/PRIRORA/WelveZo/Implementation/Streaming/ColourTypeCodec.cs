namespace PRIRORA.WelveZo.Implementation.Streaming
{
    using System.Collections.Generic;
    using UtilsLib;

    /// <summary>Codec class for <see cref="Colour"/> type.</summary>
    [TypeAttribute(typeof(Colour))]
    public class ColourTypeCodec : TypeCodec
    {
        /// <summary>
        /// Encodes type object into unsigned integers.
        /// </summary>
        /// <param name="obj">Colour type Object to be encoded.</param>
        /// <returns>Enumerable representation of unsigned integers.</returns>
        public override IEnumerable<uint> Encode(object obj)
        {
            PriroraAssert.Assert(obj is Colour);
            Colour colour = (Colour)obj;
            // Red lands in bits 16 to 23, green in 8 to 15 and blue in 0 to 7, leaving the top
            // byte zero; for example, red 0x12, green 0x34 and blue 0x56 pack to 0x00123456.
            uint res = ((uint)colour.Red << 16) | ((uint)colour.Green << 8) | colour.Blue;
            yield return res;
        }
    }
}
