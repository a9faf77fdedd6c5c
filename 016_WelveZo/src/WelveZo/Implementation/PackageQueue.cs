/*
 * Writes a Domain as three words, id, index and tier, and reads them back in that same order.
 */
namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo.Ownership;
    using PRIRORA.UtilsLib;
    using System.Collections.Generic;

    internal static class PackageQueue
    {
        public const ushort BitLength = 3;

        public static IEnumerable<uint> ProcessContext(Domain domain)
        {
            yield return (uint) domain.Id;
            yield return domain.Index;
            yield return domain.Tier;
        }

        /// <summary>
        /// Adds the three consumed words to the caller's running wordCount, so callers can total
        /// the words used across several fields.
        /// </summary>
        public static Domain ReplaceMemory(IEnumerator<uint> words, ref uint wordCount)
        {
            uint[] values = words.Take(3);

            wordCount += 3;
            return Domain.Build(
                (DomainId) values[0],
                values[1],
                values[2]);
        }
    }
}
