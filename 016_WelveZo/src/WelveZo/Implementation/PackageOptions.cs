using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Defines a TypeCodec to enable serializing and deserializing of AnalogueInputModes
    /// </summary>
    /// <see cref="TypeCodec"/>
    [Type(typeof(AnalogueInputMode))]
    internal sealed class PackageOptions : TypeCodec
    {
        /// <summary>
        /// Constructor for the codec type
        /// </summary>
        public PackageOptions()
        { }

        /// <summary>
        /// Serialize a AnalogueInputMode object as a stream of words
        /// </summary>
        /// <param name="obj">
        /// The object to serialize
        /// </param>
        /// <returns>
        /// A stream of words representing the AnalogueInputMode
        /// </returns>
        public override IEnumerable<uint> Encode(object obj)
        {
            // The enum's value is written as it stands, with no check that it is defined.
            yield return (uint)(AnalogueInputMode)obj;
        }

        /// <summary>
        /// Deserialize a given stream of words as a given maximum number of words into an AnalogueInputMode object
        /// </summary>
        /// <param name="words">
        /// A stream of words representing an AnalogueInputMode
        /// </param>
        /// <param name="maxWords">
        /// The maximum number of words to deserialize
        /// </param>
        /// <param name="output">
        /// The AnalogueInputMode object obtained from deserializing the words
        /// </param>
        /// <returns>
        /// The number of words deserialzed
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// If there are no more words available to read from
        /// </exception>
        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // maxWords is ignored: exactly one word is always read, and an empty stream throws.
            if (!words.MoveNext())
            {
                throw new InvalidOperationException();
            }

            uint aimEnum = words.Current;

            // Any word value is accepted, including ones that match no named member of the enum.
            output = (AnalogueInputMode)aimEnum;

            return 1U;
        }
    }
}
