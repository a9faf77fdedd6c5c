using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Defines a TypeCodec to enable serializing and deserializing of byte arrays, one byte per word
    /// </summary>
    /// <see cref="TypeCodec"/>
    [Type(typeof(byte[]))]
    internal sealed class PageFactory : TypeCodec
    {
        /// <summary>
        /// Constructor for the codec type
        /// </summary>
        public PageFactory()
        { }

        /// <summary>
        /// Serialize a byte array as a stream of words
        /// </summary>
        /// <param name="obj">
        /// The byte array to serialize
        /// </param>
        /// <returns>
        /// A stream of words, one for each byte
        /// </returns>
        public override IEnumerable<uint> Encode(object obj)
        {
            // Each byte widens to one word with the value unchanged; a null or non-array object
            // throws.
            return (obj as byte[]).Select(value => (uint)value);
        }

        /// <summary>
        /// Deserialize up to a given maximum number of words into a byte array
        /// </summary>
        /// <param name="words">
        /// A stream of words, one for each byte
        /// </param>
        /// <param name="maxWords">
        /// The maximum number of words to deserialize
        /// </param>
        /// <param name="output">
        /// The byte array obtained from deserializing the words
        /// </param>
        /// <returns>
        /// The number of words deserialzed
        /// </returns>
        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            var bytes = new List<byte>();
            uint count = 0U;

            // count is tested before MoveNext, so no word past maxWords is ever taken from the
            // stream; a zero limit gives an empty array.
            while (count++ < maxWords && words.MoveNext())
            {
                // Only the low 8 bits of each word are kept, so 0x1FF decodes as 0xFF.
                bytes.Add((byte)words.Current);
            }

            output = bytes.ToArray();

            // The count comes from the bytes actually read, which is fewer than maxWords if the
            // stream ends early.
            return (uint)bytes.Count;
        }
    }
}
