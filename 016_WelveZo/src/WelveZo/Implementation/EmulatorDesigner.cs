using System;
using System.Collections.Generic;
using System.Linq;

namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;

    [Type(typeof(byte[]))]
    internal sealed class EmulatorDesigner : TypeCodec
    {
        /// <summary>
        /// Streams a managed object implementing corresponding type into a sequence of packages and declarations
        /// </summary>
        /// <param name="obj">Object to be encoded</param>
        /// <returns>Enumerator of packages and declarations</returns>
        public override IEnumerable<uint> Encode(object obj)
        {
            // Each byte is widened to its own word, so an array of n bytes becomes n words.
            return (obj as byte[]).Select(rootVersion => (uint)rootVersion);
        }

        /// <summary>
        /// Deserialize next number of ParameterData values, and indicates amount of bytes were actually consumed
        /// </summary>
        /// <param name="words">Packages and declarations enumerator to take next bytes from</param>
        /// <param name="maxWords">Maximum amount to be taken from the stream</param>
        /// <param name="output">Decoded value - if consumedBytes is different than zero, may never be null</param>
        /// <returns>Number of packages and declarations consumed - can be zero if the values is not complete yet</returns>
        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            var bytes = new List<byte>();

            var count = 0U;
            // Reads at most maxWords words and stops early when the enumerator runs out, so the
            // result may be shorter or empty.
            while (count++ < maxWords && words.MoveNext())
            {
                // Only the low 8 bits of each word are kept.
                bytes.Add((byte)words.Current);
            }

            output = bytes.ToArray();
            // The count returned can be less than maxWords, including zero.
            return (uint)bytes.Count;
        }
    }
}
