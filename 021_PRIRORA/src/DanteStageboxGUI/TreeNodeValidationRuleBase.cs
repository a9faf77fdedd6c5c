/*
 * Shared base for the tree node validation rules, holding the Prefix and Suffix settings and the
 * match helpers; subclasses fill errorMessage in Validate before building the result.
 */
using System.Windows.Controls;

namespace DanteStageboxGUI
{
    internal abstract class TreeNodeValidationRuleBase : ValidationRule
    {
        protected string errorMessage;

        private string _prefix;
        private string _suffix;

        public string Prefix
        {
            get { return _prefix; }
            set { _prefix = value; }
        }

        public string Suffix
        {
            get { return _suffix; }
            set { _suffix = value; }
        }

        protected bool IsNullOrEmptyPrefix
        {
            get { return string.IsNullOrEmpty(Prefix); }
        }

        protected bool IsNullOrEmptySuffix
        {
            get { return string.IsNullOrEmpty(Suffix); }
        }

        /// <summary>
        /// The empty test is on the Prefix property, so an unset Prefix counts as a match for any
        /// text; result must not be null.
        /// </summary>
        protected bool HasPrefix(string result, string prefix)
        {
            return IsNullOrEmptyPrefix || result.StartsWith(prefix);
        }

        protected bool HasSuffix(string result, string suffix)
        {
            return IsNullOrEmptySuffix || result.EndsWith(suffix);
        }
    }
}
