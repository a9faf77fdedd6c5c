/*
 * Shortens text to a maximum length by applying harsher reductions one after another and stopping
 * at the first result that fits. The order is intelligent compaction, removal of every non-letter
 * non-digit, then shortest, short and symbol compaction, and finally plain truncation.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class ValueStringExtensions
    {
        public static string Abbreviate(this string input, int maxLength)
        {
            // Input already within maxLength is returned unchanged, and no compaction runs.
            var abbreviatedString = input;

            // If our string is bigger than maxLength, use our variety of abbreviation methods 
            // until we reach acceptable length
            if (abbreviatedString.Length > maxLength)
            {
                abbreviatedString = abbreviatedString.Compact(CompactMode.Intelligent, maxLength);
                if (abbreviatedString.Length > maxLength)
                {
                    // For example, "Aux-Send 1" becomes "AuxSend1", because the hyphen and the
                    // space are dropped.
                    abbreviatedString = new string(Array.FindAll(abbreviatedString.ToCharArray(), c => char.IsLetterOrDigit(c)));
                    if (abbreviatedString.Length > maxLength)
                    {
                        abbreviatedString = abbreviatedString.Compact(CompactMode.Shortest, maxLength);
                        if (abbreviatedString.Length > maxLength)
                        {
                            abbreviatedString = abbreviatedString.Compact(CompactMode.Short, maxLength);
                            if (abbreviatedString.Length > maxLength)
                            {
                                abbreviatedString = abbreviatedString.Compact(CompactMode.Symbols, maxLength);
                                if (abbreviatedString.Length > maxLength)
                                {
                                    // The last resort keeps the first maxLength characters, so a
                                    // returned string is never longer than the limit.
                                    abbreviatedString = abbreviatedString.Substring(startIndex: 0, length: maxLength);
                                }
                            }
                        }
                    }
                }
            }
            return abbreviatedString;
        }
    }
}
