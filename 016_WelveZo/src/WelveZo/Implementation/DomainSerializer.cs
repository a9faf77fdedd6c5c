/*
 * Converts a Domain to and from three 32-bit words: Encode yields id, index and tier in that
 * order, and Decode reads three big-endian words back in the same order to rebuild it through
 * Domain.Build.
 */
namespace WelveZo.Implementation
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using PRIRORA.WelveZo.Ownership;
    using PRIRORA.UtilsLib;

    internal static class DomainSerializer
    {
        /// <summary>
        /// Decode reads exactly this many words, so it must match the number of words Encode
        /// yields.
        /// </summary>
        public const ushort SerializedWordCount = 3;

        public static IEnumerable<uint> Encode(Domain domain)
        {
            PriroraAssert.Assert(domain != null);
            yield return (uint)domain.Id;
            yield return domain.Index;
            yield return domain.Tier;
        }

        public static Domain Decode(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            uint[] domain = Enumerable.Range(0, SerializedWordCount).Select(_ => reader.ReadUInt32BigEndian()).ToArray();
            return Domain.Build((DomainId)domain[0], domain[1], domain[2]);
        }
    }
}
