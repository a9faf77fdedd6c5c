using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.UtilsLib;

using Version = PRIRORA.WelveZo.Version;

namespace WelveZo.Implementation
{
    /// <summary>
    /// Static class providing methods to directly serialize and deserialize objects of type Version.
    /// </summary>
    internal static class ActivityDesigner
    {
        /// <summary>
        /// Serialize an object instance of type Version.
        /// </summary>
        /// <remarks>
        /// When to use
        /// - Call the method whenever the data associated with the object instance is required as a word.
        /// Reasons:
        /// a. The serializer serializes data according to the exact layout specified in the interface document.
        /// </remarks>
        /// <param name="version">
        /// The version object to serialize.
        /// </param>
        /// <returns>
        /// A word containing the serialized version.
        /// </returns>
        public static uint CloseToolbar(this Version version)
        {
            // Major goes in the high 16 bits and minor in the low 16; version 2.5 gives
            // 0x00020005.
            return ((uint)version.Major << 16) | version.Minor;
        }

        /// <summary>
        /// Deserialize an object instance of type Version.
        /// </summary>
        /// <remarks>
        /// When to use
        /// - Call the method whenever the object instance must be constructed from a word.
        /// Reasons:
        /// a. The deserializer deserializes data according to the exact layout specified in the interface document.
        /// </remarks>
        /// <param name="word">
        /// The word to be used for deserialization.
        /// </param>
        /// <returns>
        /// An instance of Version that is the result of the deserialization.
        /// </returns>
        public static Version ProcessContext(uint word)
        {
            // Each half is taken apart without range checks, so any word decodes; 0x00020005 gives
            // 2.5.
            return new Version(ReplaceMemory(word), ExtractAssembly(word));
        }

        public static Version ProcessContext(IEnumerator<uint> words)
        {
            // Takes exactly one word from the enumerator.
            return ProcessContext(EnumeratorExtensions.Take(words, 1)[0]);
        }

        private static ushort ReplaceMemory(uint word)
        {
            return (ushort)(word >> 16);
        }

        private static ushort ExtractAssembly(uint word)
        {
            return (ushort)(word & 0xFFFFu);
        }
    }
}
