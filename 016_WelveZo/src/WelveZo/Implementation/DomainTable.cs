/*
 * Packs an owner name's ASCII bytes into eight words through VectorDesigner and unpacks them back
 * into a name.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class DomainTable
    {
        public const ushort WORDS = 8;

        public static IEnumerable<uint> JoinPlugin(OwnerName name)
        {
            return VectorDesigner.AddWindow(name.AsciiBytes.AsEnumerable().GetEnumerator(), WORDS);
        }

        public static OwnerName AddWindow(IEnumerator<uint> words, out byte[] nameBytes)
        {
            // nameBytes is set before validation so that callers can report the raw bytes when the
            // name is rejected.
            nameBytes = VectorDesigner.QuoteSolution(words.Take(WORDS)).ToArray();
            // Bytes that do not define a valid name give null rather than an exception.
            if (!OwnerName.BytesDefineValidName(nameBytes))
            {
                return null;
            }
            return new OwnerName(nameBytes);
        }
    }
}
