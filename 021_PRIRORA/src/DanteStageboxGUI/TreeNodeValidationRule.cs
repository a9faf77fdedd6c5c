/*
 * Accepts a bound value only if its text starts with Prefix and ends with Suffix; an unset Prefix
 * or Suffix skips that check.
 */
using System.Globalization;
using System.Windows.Controls;

namespace DanteStageboxGUI
{
    class TreeNodeValidationRule : TreeNodeValidationRuleBase
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            errorMessage = "String must start with prefix " + Prefix + "and end with suffix " + Suffix;
            // Null becomes an empty string so the base class string checks always get a string.
            string result = (value ?? string.Empty).ToString();

            bool isValid = HasPrefix(result, Prefix) && HasSuffix(result, Suffix);

            return isValid ? new ValidationResult(true, null) : new ValidationResult(false, errorMessage+Prefix);
        }
    }
}
