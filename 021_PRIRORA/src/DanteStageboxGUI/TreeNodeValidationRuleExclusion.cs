using System.Globalization;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIRORA.WpfCustomControls;
using System;

namespace DanteStageboxGUI
{
    class TreeNodeValidationRuleExclusion : TreeNodeValidationRuleBase
    {
        /// <summary>
        /// Fails when the value starts with a set Prefix or ends with a set Suffix; an empty Prefix
        /// or Suffix rules nothing out.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            errorMessage = "String cannot start with prefix " + Prefix + "or end with suffix " + Suffix;
            string result = (value ?? string.Empty).ToString();

            // The empty check comes first because HasPrefix reports true for an empty prefix,
            // which would otherwise reject every value.
            bool prefixAllowed = IsNullOrEmptyPrefix || !HasPrefix(result, Prefix);
            bool suffixAllowed = IsNullOrEmptySuffix || !HasSuffix(result, Suffix);

            return (prefixAllowed && suffixAllowed) ? new ValidationResult(true, null) : new ValidationResult(false, errorMessage+Prefix);
        }
    }
}
