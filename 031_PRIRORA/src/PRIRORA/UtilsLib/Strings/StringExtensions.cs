using System.Collections.Generic;
using System.Text;

namespace PRIRORA.UtilsLib
{
    public static class StringExtensions
    {
        /// <summary>The first <paramref name="maxLength"/> characters of the text, or all of a shorter one.</summary>
        public static string Truncate(this string text, int maxLength)
        {
            return text == null || text.Length <= maxLength ? text : text.Substring(0, maxLength);
        }

        /// <summary>
        /// The text shortened towards <paramref name="maxLength"/> in the given way. Characters are
        /// dropped from the end backwards and only until the text fits, so a text that fits comes
        /// back unchanged; the result can still be longer than maxLength (except with
        /// <see cref="CompactMode.Auto"/>). Words are split at whitespace and punctuation, and at a
        /// capital that follows a lower-case letter or digit ("InputGain" is two words).
        /// </summary>
        public static string Compact(this string text, CompactMode mode, int maxLength)
        {
            if (text == null || text.Length <= maxLength)
            {
                return text;
            }

            switch (mode)
            {
                case CompactMode.OmitWhitespace:
                    return OmitFromEnd(text, maxLength, (s, i) => char.IsWhiteSpace(s[i]));
                case CompactMode.OmitVowelsAfterFirstCharacter:
                    return OmitFromEnd(text, maxLength, (s, i) => i > 0 && "aeiouAEIOU".IndexOf(s[i]) >= 0);
                case CompactMode.UseSingleCharacterBetweenWords:
                    return ShortenWords(text, maxLength);
                case CompactMode.Auto:
                    string output = text;
                    foreach (CompactMode step in new[] { CompactMode.OmitWhitespace, CompactMode.OmitVowelsAfterFirstCharacter, CompactMode.UseSingleCharacterBetweenWords })
                    {
                        output = output.Compact(step, maxLength);
                    }
                    return output.Truncate(maxLength);
                default:
                    return text;
            }
        }

        private static string OmitFromEnd(string text, int maxLength, System.Func<string, int, bool> omit)
        {
            var builder = new StringBuilder(text);
            for (int i = text.Length - 1; i >= 0 && builder.Length > maxLength; i--)
            {
                if (omit(text, i))
                {
                    builder.Remove(i, 1);
                }
            }
            return builder.ToString();
        }

        private static string ShortenWords(string text, int maxLength)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                bool newWord = !char.IsLetterOrDigit(c)
                    || (char.IsUpper(c) && i > 0 && (char.IsLower(text[i - 1]) || char.IsDigit(text[i - 1])));
                if (newWord && word.Length > 0)
                {
                    words.Add(word.ToString());
                    word.Clear();
                }
                if (char.IsLetterOrDigit(c))
                {
                    word.Append(c);
                }
            }
            if (word.Length > 0)
            {
                words.Add(word.ToString());
            }

            // Words are joined without separators; each word but the last is cut to one character,
            // first word first, until the text fits.
            int length = 0;
            words.ForEach(w => length += w.Length);
            for (int i = 0; i < words.Count - 1 && length > maxLength; i++)
            {
                length -= words[i].Length - 1;
                words[i] = words[i].Substring(0, 1);
            }
            return string.Concat(words);
        }
    }
}
