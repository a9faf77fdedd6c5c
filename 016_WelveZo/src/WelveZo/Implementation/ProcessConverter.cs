using System;
using System.Collections.Generic;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Defines a TypeCodec to enable serializing and deserializing of booleans
    /// </summary>
    /// <see cref="TypeCodec"/>
    [Type(typeof(bool))]
    internal sealed class ProcessConverter : TypeCodec
    {
        /// <summary>
        /// Constructor for the codec type
        /// </summary>
        public ProcessConverter()
        { }

        /// <summary>
        /// Serialize a boolean as a stream of words
        /// </summary>
        /// <param name="obj">
        /// The object to serialize
        /// </param>
        /// <returns>
        /// A single word, 1 for true and 0 for false
        /// </returns>
        public override IEnumerable<uint> Encode(object obj)
        {
            // True is written as 1 and false as 0, which is what Decode reads back as exact
            // values.
            yield return (bool)obj ? 1U : 0U;
        }

        /// <summary>
        /// Deserialize a word into a boolean
        /// </summary>
        /// <param name="words">
        /// A stream of words representing a boolean
        /// </param>
        /// <param name="maxWords">
        /// The maximum number of words to deserialize
        /// </param>
        /// <param name="output">
        /// The boolean obtained from the word, or null if the word is neither 0 nor 1
        /// </param>
        /// <returns>
        /// The number of words deserialzed
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// If there are no more words available to read from
        /// </exception>
        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            if (!words.MoveNext())
            {
                throw new InvalidOperationException();
            }

            uint word = words.Current;

            // A word other than 0 or 1 still counts as one word read but gives a null output, so
            // callers must check for null rather than casting straight to bool.
            output = ToBoolean(word);

            return 1U;
        }

        private static object ToBoolean(uint word)
        {
            switch (word)
            {
                case 0:
                    return false;
                case 1:
                    return true;
                default:
                    return null;
            }
        }
    }
}
