namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo.Ownership;
    using PRIRORA.UtilsLib;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Carries an OwnerName in a fixed block of eight words, made from its ASCII bytes.
    /// </summary>
    internal static class TextFileTable
    {
        public const ushort BitLength = 8;

        public static IEnumerable<uint> ProcessContext(OwnerName name)
        {
            // BitLength is passed as the word count, so every encoded name takes exactly eight
            // words.
            return DomainEditor.ReplaceMemory(name.AsciiBytes.AsEnumerable().GetEnumerator(), BitLength);
        }

        public static OwnerName ReplaceMemory(IEnumerator<uint> words, out byte[] nameBytes)
        {
            // Always reads all eight words, so the stream stays aligned even when the name turns
            // out invalid.
            nameBytes = DomainEditor.ExtractAssembly(words.Take(BitLength))
                .ToArray();

            // An invalid name gives null, while nameBytes is still set so the caller can report
            // what was read.
            return OwnerName.BytesDefineValidName(nameBytes) ? new OwnerName(nameBytes) : null;
        }
    }
}
