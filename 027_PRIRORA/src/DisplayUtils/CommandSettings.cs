/*
 * Abstract base that satisfies IRepresentsNameValue with fixed empty strings for long name, short
 * name and format component; derived classes inherit these values unchanged.
 */
using PRIRORA.DisplayUtils.DisplayStrings;

namespace DisplayUtils
{
    internal abstract class CommandSettings : IRepresentsNameValue
    {
        protected CommandSettings()
        {
        }

        public string LongName
        {
            get { return string.Empty; }
        }

        public string ShortName
        {
            get { return string.Empty; }
        }

        public string FormatComponent
        {
            get { return string.Empty; }
        }
    }
}
