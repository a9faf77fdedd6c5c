/*
 * Holds a formatted value string with an optional units suffix, and ToString joins the two, with a
 * space between them when SeparateUnitsWithSpace is set.
 */
namespace PRIRORA.DisplayUtils
{
    public class ValueDisplayText
    {
        #region Private Fields

        private readonly string value;
        /// <summary>
        /// Empty by default, so ToString returns the value alone, plus a trailing space when
        /// spacing is on.
        /// </summary>
        private string unitsSuffix = string.Empty;
        private bool separateUnitsWithSpace;
        /// <summary>
        /// Kept apart from UnitsSuffix, and ToString does not use it.
        /// </summary>
        private string units;

        #endregion

        #region Public Constructors

        public ValueDisplayText(string value)
        {
            this.value = value;
        }

        #endregion

        #region Public Properties

        public string Value
        {
            get { return value; }
        }

        public string Units
        {
            get { return units; }
            set { units = value; }
        }

        public string UnitsSuffix
        {
            get { return unitsSuffix; }
            set { unitsSuffix = value; }
        }

        public bool SeparateUnitsWithSpace
        {
            get { return separateUnitsWithSpace; }
            set { separateUnitsWithSpace = value; }
        }

        #endregion

        public override string ToString()
        {
            if (SeparateUnitsWithSpace)
                return Value + " " + UnitsSuffix;
            else
                return Value + UnitsSuffix;
        }
    }
}
