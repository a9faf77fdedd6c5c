using System.Collections.Generic;

namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;

    [Type(typeof(int))]
    internal sealed class ActionFactory : TypeCodec
    {
        /// <summary>
        /// Streams a managed object implementing corresponding type into a sequence of packages and declarations
        /// </summary>
        /// <param name="obj">Object to be encoded</param>
        /// <returns>Enumerator of packages and declarations</returns>
        public override IEnumerable<uint> Encode(object obj)
        {
            // A negative int keeps its bit pattern; for example, -1 becomes 0xFFFFFFFF.
            yield return (uint)(int)obj;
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
            // Needs exactly one word; running out throws.
            if (words.MoveNext() == false)
            {
                throw new System.InvalidOperationException();
            }

            var word = words.Current;
            // The unsigned word is reinterpreted as a signed value, so 0xFFFFFFFF decodes to -1.
            output = (int)word;
            return 1;
        }
    }
}
