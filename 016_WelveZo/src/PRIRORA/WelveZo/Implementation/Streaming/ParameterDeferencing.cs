using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

using PRIRORA.WelveZo;

namespace PRIRORA.WelveZo.Implementation.Streaming
{
    /// <summary>
    /// Static class providing methods to directly serialize and deserialize objects of type ParameterData.
    /// </summary>
    public static class ParameterDeferencing
    {
        /// <summary>
        /// Serialize an object instance of type ParameterData.
        /// </summary>
        /// <remarks>
        /// When to use
        /// - Call the method whenever the data associated with the object instance is required as a stream of words.
        /// Reasons:
        /// a. The serializer serializes data according to the exact layout specified in the interface document.
        /// </remarks>
        /// <param name="parameterData">
        /// The parameter data from which the words are to be obtained. Must not be null.
        /// </param>
        /// <returns>
        /// A stream of words containing the serialized parameter data.
        /// </returns>
        public static IEnumerable<uint> EncodeDereferencing(this ParameterData parameterData)
        {
            // A channel with no value writes no words, and any other kind of data writes none
            // either.
            if (parameterData is ParameterChannelData channelData)
            {
                if (channelData.Channel.HasValue)
                {
                    yield return channelData.Channel.Value;
                }
            }
            else if (parameterData is OwnershipDomainData domainData)
            {
                foreach (uint word in global::WelveZo.Implementation.PackageQueue.ProcessContext(domainData.Domain))
                {
                    yield return word;
                }
            }
        }

        /// <summary>
        /// A class used to deserialize instances of ParameterDereferencer
        /// </summary>
        public class Scheme
        {
            private bool DecodeChannelNumbers { get; set; }
            private bool DecodeOwnershipDomains { get; set; }

            /// <summary>
            /// Creates a deserialization scheme for a given parameter ID
            /// </summary>
            /// <param name="parameterId">
            /// The parameter ID to use when creating the scheme
            /// </param>
            /// <example>
            /// <code>
            /// parameterDereferencingScheme = new ParameterDereferencing.Scheme(parameterIdimp);
            /// </code>
            /// </example>
            public Scheme(ParameterId parameterId)
            {
                // When both tests hold, only the channel number is read, because the channel
                // branch is checked first.
                DecodeChannelNumbers = ParameterIdHelpers.IsDereferencedByChannel(parameterId);
                DecodeOwnershipDomains = ParameterIdHelpers.IsDereferencedByOwnershipDomain(parameterId);
            }

            /// <summary>
            /// Tries to decode a ParameterDereferencer object according to the informaton held by the scheme and wordstream
            /// </summary>
            /// <remarks>
            /// When to use
            /// - Call when you need to obtain a ParameterDereferencer object and you have an instance of a parameter
            ///   deferencing scheme.
            /// </remarks>
            /// <param name="wordStream">
            /// The enumerated stream of words from which to try to interpret and decode the dereferencing object type
            /// </param>
            /// <param name="wordCounter">
            /// The counter to keep track of how many words have been processed
            /// </param>
            /// <example>
            /// <code>
            /// parameterdereferencer = parameterDereferencingSerializer.TryDecodeDereferencer(parameterDataWordStream,
            ///     ref wordCounter);
            /// </code>
            /// </example>
            /// <returns>
            /// A ParameterDereferencer that is the result of a successfull decoding operation.
            /// </returns>
            /// <exception cref="InvalidOperationException">
            /// If after a MoveNext() on wordStream is called there is no valid word to read (Current) then a stream of
            /// words could not be advanced far enough to decode a valid ParameterDereferencer object.
            /// </exception>
            public ParameterDereferencer TryDecodeDereferencer(IEnumerator<uint> wordStream, ref uint wordCounter)
            {
                // When the scheme decodes neither item, an empty dereferencer comes back and no
                // words are read.
                var retData = new ParameterDereferencer();

                if (DecodeChannelNumbers)
                {
                    if (!wordStream.MoveNext())
                    {
                        throw new InvalidOperationException("Stream of words could not be advanced far enough " +
                            "to decode a channel number");
                    }

                    // The counter goes up only once a word has actually been read, so after a
                    // throw it still shows the words consumed so far.
                    wordCounter += 1;

                    retData.ChannelNumber = wordStream.Current;
                }
                else if (DecodeOwnershipDomains)
                {
                    // The domain reader moves the counter on by itself, by however many words the
                    // domain takes up.
                    retData.OwnershipDomain = global::WelveZo.Implementation.PackageQueue.ReplaceMemory(wordStream, ref wordCounter);
                }

                return retData;
            }
        }
    }
}
