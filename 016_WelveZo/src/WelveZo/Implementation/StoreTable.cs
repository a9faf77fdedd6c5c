using System.Collections.Generic;

namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;

    [Type(typeof(bool))]
    internal sealed class StoreTable : TypeCodec
    {
        /// <summary>
        /// Streams a managed object implementing corresponding type into a sequence of packages and declarations
        /// </summary>
        /// <param name="obj">Object to be encoded</param>
        /// <returns>Enumerator of packages and declarations</returns>
        public override IEnumerable<uint> Encode(object obj)
        {
            // A flag is encoded as one word: 1 for true, 0 for false.
            yield return (bool)obj ? 1U : 0U;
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
            // An exhausted enumerator throws instead of returning 0 for an incomplete value.
            if (words.MoveNext() == false)
            {
                throw new System.InvalidOperationException();
            }

            var word = words.Current;
            // Any word other than 0 or 1 decodes to null, yet still counts as one word consumed.
            output = BatchBuildPackage(word);
            return 1;
        }

        /// <summary>
        /// Maps only 0 and 1 to bool; every other value returns null.
        /// </summary>
        private static object BatchBuildPackage(uint rootVersion)
        {
            switch (rootVersion)
            {
                case 0: return false;
                case 1: return true;
                default: return null;
            }
        }
    }
}
