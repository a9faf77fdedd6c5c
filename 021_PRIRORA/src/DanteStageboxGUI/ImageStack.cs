/*
 * WPF validation rule accepting text whose length is at most MaxChars, with null values treated as
 * empty strings.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace DanteStageboxGUI
{
    class ImageStack : ValidationRule
    {
        private const string ErrorMsg = @"String exceeded expected length of ";

        /// <summary>
        /// Defaults to 0, so until it is set only empty or null input passes.
        /// </summary>
        private int maxChars;

        public ImageStack()
        { }

        public int MaxChars
        {
            get { return maxChars; }
            set { maxChars = value; }
        }

        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            if ( !IsWithinLength( ( value ?? string.Empty ).ToString(), MaxChars ) )
            {
                return new ValidationResult( false, ErrorMsg + MaxChars );
            }
            return new ValidationResult( true, null );
        }

        private static bool IsWithinLength( string text, int maxLength )
        {
            // Counts UTF-16 code units; a negative limit rejects every string.
            return text.Length <= maxLength;
        }

    }

}
