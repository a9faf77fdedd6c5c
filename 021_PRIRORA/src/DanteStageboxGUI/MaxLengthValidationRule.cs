/*
 * WPF validation rule that rejects a bound value whose text is longer than MaxChars characters,
 * and names the limit in the error message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace DanteStageboxGUI
{
    class MaxLengthValidationRule : ValidationRule
    {
        const string ErrorMsg = "String exceeded expected length of ";

        /// <summary>
        /// Defaults to 0, so until MaxChars is set only an empty string passes.
        /// </summary>
        private int _maxChars;

        public int MaxChars
        {
            get { return _maxChars; }
            set { _maxChars = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string result = (value ?? string.Empty).ToString();

            bool isValid = IsWithinLength(result, MaxChars);

            // For "abcd" with MaxChars 3 the check fails and the message ends in 3.
            return isValid ? new ValidationResult(true, null) : new ValidationResult(false, ErrorMsg + MaxChars);
        }

        private static bool IsWithinLength(string str, int maxChars)
        {
            return (str.Length <= maxChars);
        }
    }
}
