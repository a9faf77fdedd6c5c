/*
 * Display text with a long name, kept as the base ValueDisplayText value, plus a short name and an
 * optional format component. LongNameWithFormatComponent appends the component after a space only
 * when it is non-empty, so Gain and dB give Gain dB; ToString returns only the long name.
 */
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public class NameValueDisplayText : ValueDisplayText, IRepresentsNameValue
    {
        readonly string shortName;
        /// <summary>
        /// Starts empty, so LongNameWithFormatComponent returns the bare long name until a
        /// component is set.
        /// </summary>
        string formatComponent = string.Empty;

        public NameValueDisplayText(string longName, string shortName)
            : base(longName)
        {
            PriroraAssert.Assert(longName != null);
            PriroraAssert.Assert(shortName != null);
            this.shortName = shortName;
        }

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
            get
            {
                return formatComponent;
            }

            set
            {
                PriroraAssert.Assert(value != null);
                formatComponent = value;
            }
        }

        public string LongNameWithFormatComponent
        {
            get
            {
                if (FormatComponent.Length > 0)
                {
                    return LongName + " " + FormatComponent;
                }
                return LongName;
            }
        }

        public override string ToString()
        {
            return LongName;
        }
    }
}
