using System.Collections.Generic;

namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;

    [Type(typeof(AnalogueInputMode))]
    internal sealed class StreamOptions : TypeCodec
    {
        /// <summary>
        /// Streams a managed object implementing corresponding type into a sequence of packages and declarations
        /// </summary>
        /// <param name="obj">Object to be encoded</param>
        /// <returns>Enumerator of packages and declarations</returns>
        public override IEnumerable<uint> Encode(object obj)
        {
            // Encodes the enum as its numeric value in one word.
            yield return (uint)(AnalogueInputMode)obj;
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
            // Needs exactly one word; an exhausted enumerator throws instead of reporting zero
            // words consumed.
            if (words.MoveNext() == false)
            {
                throw new System.InvalidOperationException();
            }

            var word = words.Current;
            // The word is cast with no range check, so unknown modes come through as undefined
            // enum values.
            output = (AnalogueInputMode)word;
            return 1;
        }
    }
}
