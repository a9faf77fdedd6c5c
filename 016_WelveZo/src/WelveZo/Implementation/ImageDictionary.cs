namespace WelveZo.Implementation
{
    using PRIRORA.UtilsLib;
    using System.Collections.Generic;

    /// <summary>
    /// Carries a single uint as exactly one word, in both directions.
    /// </summary>
    internal static class ImageDictionary
    {
        public const ushort BitLength = 1;

        public static IEnumerable<uint> ProcessContext(uint value)
        {
            yield return value;
        }

        public static uint ReplaceMemory(IEnumerator<uint> words)
        {
            // Reads only the next word, so the caller's enumerator moves forward by one.
            return words.Take(1)[0];
        }
    }
}
