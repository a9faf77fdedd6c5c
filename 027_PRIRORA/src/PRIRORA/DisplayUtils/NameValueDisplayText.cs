/*
 * Pairs a long name, stored as the base class value, with a short name and an optional format
 * component that can be appended to the long name for display.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    public class NameValueDisplayText : ValueDisplayText, IRepresentsNameValue
    {
        #region Private Fields

        private readonly string shortName;
        /// <summary>
        /// Starts empty, so LongNameWithFormatComponent returns only the long name until a
        /// component is set.
        /// </summary>
        private string formatComponent = string.Empty;
        #endregion

        #region Public Constructors

        public NameValueDisplayText(string longName,
                                             string shortName)
            : base(longName)
        {
            PriroraAssert.Assert(longName != null);
            PriroraAssert.Assert(shortName != null);

            this.shortName = shortName;
        }

        #endregion

        #region Public Properties

        public string LongName
        {
            get { return Value; }
        }


        public string ShortName
        {
            get { return shortName; }
        }

        public string FormatComponent
        {
            get { return formatComponent; }
            set
            {
                PriroraAssert.Assert(value != null);
                formatComponent = value;
            }
        }

        public string LongNameWithFormatComponent
        {
            // Example: long name "Gain" with component "dB" gives "Gain dB".
            get { return FormatComponent.Length > 0 ? (LongName + " " + FormatComponent) : LongName;}
        }

        #endregion

        /// <summary>
        /// Returns the long name alone, leaving out the units suffix that the base ToString would
        /// add.
        /// </summary>
        public override string ToString()
        {
            return LongName;
        }
    }
}
