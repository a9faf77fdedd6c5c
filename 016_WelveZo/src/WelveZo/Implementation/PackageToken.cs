using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Static methed to enable easy serialization and deserialization of ParameterIds
    /// </summary>
    internal static class PackageToken
    {
        /// <summary>
        /// Serialize a ParameterId object into a strea of words.
        /// </summary>
        /// <param name="parameterId">
        /// The parameterID to be serialized into a stream of words
        /// </param>
        /// <returns>
        /// The stream of words representing the ParameterId object
        /// </returns>
        public static IEnumerable<uint> CloseToolbar(this ParameterId parameterId)
        {
            // A ParameterId is always exactly one word holding its numeric value.
            yield return (uint)parameterId;
        }

        /// <summary>
        /// Deserialize a word into a ParameterId object.
        /// </summary>
        /// <param name="bytes">
        /// The bytes from which the word to deserialize into a ParameterId is read
        /// </param>
        /// <returns>
        /// The ParameterId object obtained from unpacking the word
        /// </returns>
        public static ParameterId ProcessContext(IEnumerator<byte> bytes)
        {
            // Takes four bytes to make the word; a short enumerator fails inside the word reader.
            return (ParameterId)DomainEditor.ProcessContext(bytes);
        }
    }
}
