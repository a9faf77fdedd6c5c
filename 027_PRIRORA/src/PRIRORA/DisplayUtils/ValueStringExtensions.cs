using System;
using System.CodeDom.Compiler;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    public static class ValueStringExtensions
    {
        /// <summary>
        /// Truncate the given (unit-less) TextValue so that it is no longer than a given value.
        /// </summary>
        public static string Abbreviate(this string input, int maxLength)
        {
            string output = input;

            if (output.Length > maxLength)
            {
                // Whitespace is dropped first because that loses the least meaning.
                output = output.Compact(CompactMode.OmitWhitespace, maxLength);

                if (output.Length > maxLength)
                {
                    // If that didn't do the job, then remove all non-alphanumeric characters.
                    output = new string(Array.FindAll(output.ToCharArray(), c => char.IsLetterOrDigit(c)));
                    
                    if (output.Length > maxLength)
                    {
                        // If that still didn't do the job, then compact
                        output = output.Compact(CompactMode.None, maxLength);
                        
                        if (output.Length > maxLength)
                        {
                            // If still didn't do the job, then remove all vowels (after the first character).
                            output = output.Compact(CompactMode.OmitVowelsAfterFirstCharacter, maxLength);

                            if (output.Length > maxLength)
                            {
                                // If still didn't do the job, then compact
                                output = output.Compact(CompactMode.UseSingleCharacterBetweenWords, maxLength);

                                if (output.Length > maxLength)
                                {
                                    // It couldn't be done, so just return a substring
                                    output = output.Substring(0, maxLength);
                                }
                            }
                        }
                    }
                }
            }

            return output;
        }
    }
}
