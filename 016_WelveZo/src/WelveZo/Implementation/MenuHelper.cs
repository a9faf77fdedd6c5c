using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Type codec supporting the 'void' type.
    /// </summary>
    [Type(typeof(void))]
    internal sealed class MenuHelper : TypeCodec
    {
        /// <summary>
        /// Create an instance of MenuHelper.
        /// </summary>
        public MenuHelper()
        {
        }

        /// <summary>
        /// Encode an object that is an instance of the void type - i.e. encode a single zero word.
        /// </summary>
        public override IEnumerable<uint> Encode(object obj)
        {
            // The encoder ignores obj and always emits exactly one zero word, so a void value
            // still occupies one word on the wire.
            yield return 0;
        }

        /// <summary>
        /// Decode an instance of void type - i.e. read the zero word and return a dummy placeholder object.
        /// </summary>
        public override object Decode(BinaryReader reader, uint maxWords)
        {
            // The one zero word Encode writes is read and maxWords is ignored; the returned 0 is
            // only a placeholder so callers get a non-null result.
            reader.ReadUInt32();
            return 0;
        }
    }
}
