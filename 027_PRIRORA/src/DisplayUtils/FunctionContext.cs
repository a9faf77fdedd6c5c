/*
 * Abstract base for name-value representations whose long name, short name and format component
 * are all the empty string; its only constructor is protected, so instances come from subclasses.
 */
using PRIRORA.DisplayUtils.DisplayStrings;


namespace DisplayUtils
{
    internal abstract class FunctionContext : IRepresentsNameValue
    {
        #region Constructors and Destructors

        protected FunctionContext()
        {
        }

        #endregion

        #region Public Properties

        public string LongName => string.Empty;

        public string ShortName => string.Empty;

        public string FormatComponent => string.Empty;

        #endregion
    }
}
