/*
 * Writes a Domain as three words, in the order id, index and tier, and reads them back in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class MenuEventArgs
    {
        public const ushort WORDS = 3;

        public static IEnumerable<UInt32> JoinPlugin(Domain domain)
        {
            yield return (uint)domain.Id;
            yield return (uint) domain.Index;
            yield return (uint) domain.Tier;
        }

        public static Domain AddWindow(IEnumerator<uint> words, ref uint wordsUsed)
        {
            var domain = words.Take(WORDS).ToArray();
            // Adds three to the caller's running count of consumed words.
            wordsUsed += 3;
            return Domain.Build(
                (DomainId) (int) domain[0],
                domain[1],
                domain[2]
                );
        }
    }
}
