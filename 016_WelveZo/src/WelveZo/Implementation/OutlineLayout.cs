/*
 * Writes a Domain as three words (id, index and tier) and reads them back as big-endian words in
 * that order to rebuild it through Domain.Build.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class OutlineLayout
    {
        public const ushort WordLength = 3;
        
        public static IEnumerable<uint> Encode(Domain domain)
        {
            PriroraAssert.Assert(domain != null);
            yield return (uint) domain.Id;
            yield return domain.Index;
            yield return domain.Tier;
        }
        
        public static Domain Decode(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            // ToArray moves the stream forward 12 bytes before Build runs.
            var words = Enumerable.Range(0, WordLength).Select(_ => reader.ReadUInt32BigEndian()).ToArray();
            return Domain.Build((DomainId)words[0], words[1], words[2]);
        }
    }
}
