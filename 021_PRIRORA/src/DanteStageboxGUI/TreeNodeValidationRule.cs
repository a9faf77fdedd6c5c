using System.Globalization;
using System.Windows.Controls;

namespace DanteStageboxGUI
{
    class TreeNodeValidationRule : TreeNodeValidationRuleBase
    {
        /// <summary>
        /// Passes only when the value starts with Prefix and ends with Suffix; null validates as
        /// empty.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            str = "String must start with prefix " + Prefix + "and end with suffix " + Suffix;
            string result = (value ?? string.Empty).ToString();

            bool isValid = PrefixCapable(result, Prefix) && SuffixCapable(result, Suffix);

            // The failure text appends Prefix once more after the built message.
            return isValid ? new ValidationResult(true, null) : new ValidationResult(false, str+Prefix);
        }
    }
}
