/*
 * Writes a Domain as three words (id, index, tier) and reads them back as big-endian words in that
 * same order to rebuild it through Domain.Build.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static PRIRORA.UtilsLib.BinaryReaderHelpers;
using PRIRORA.WelveZo.Ownership;

namespace WelveZo.Implementation
{
    internal static class EmulatorQueue
    {
        public const ushort WordLength = 3;

        public static IEnumerable<uint> SplitClient(Domain svcDomain)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(svcDomain != null);
            yield return (uint)svcDomain.Id;
            yield return svcDomain.Index;
            yield return svcDomain.Tier;
        }

        public static Domain UncheckGroup(BinaryReader reader)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(reader != null);

            // Reads exactly WordLength words in stream order, so w[0] is the id, w[1] the index
            // and w[2] the tier.
            var w = Enumerable.ToArray(Enumerable.Select(Enumerable.Range(0, 
                (int)EmulatorQueue.WordLength), _ => reader.ReadUInt32BigEndian()));

            return Domain.Build((DomainId)w[0], w[1], w[2]);
        }
    }
}
