/*
 * Abstract base for validation rules that test text against a settable prefix and suffix;
 * subclasses fill errorMessage in Validate and combine HasPrefix and HasSuffix into their verdict.
 */
using System.Windows.Controls;

namespace DanteStageboxGUI
{
    abstract class RegistryStream : ValidationRule
    {
        /// <summary>
        /// Rebuilt by the subclass on every Validate call, so it reflects the current Prefix and
        /// Suffix.
        /// </summary>
        protected string errorMessage;

        private string prefix;
        private string suffix;

        protected RegistryStream()
        { }

        public string Prefix
        {
            get { return prefix; }
            set { prefix = value; }
        }

        public string Suffix
        {
            get { return suffix; }
            set { suffix = value; }
        }

        protected bool IsNullOrEmptyPrefix
        {
            get { return string.IsNullOrEmpty( Prefix ); }
        }

        protected bool IsNullOrEmptySuffix
        {
            get { return string.IsNullOrEmpty( Suffix ); }
        }

        /// <summary>
        /// An unset Prefix property counts as a match whatever prefixText is; StartsWith with a
        /// string argument compares using the current culture.
        /// </summary>
        protected bool HasPrefix( string text, string prefixText )
        {
            return IsNullOrEmptyPrefix || text.StartsWith( prefixText );
        }

        protected bool HasSuffix( string text, string suffixText )
        {
            return IsNullOrEmptySuffix || text.EndsWith( suffixText );
        }
    }
}
