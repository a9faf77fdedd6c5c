/*
 * Supplies an abstract base for IRepresentsNameValue whose long name, short name and format
 * component each return an empty string, so any derived class stands for a value with no
 * displayable name.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace DisplayUtils
{
    internal abstract class EmptyNameValue: IRepresentsNameValue
    {
        #region Protected Constructors

        protected EmptyNameValue()
        {
        }

        #endregion

        #region Public Properties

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

        #endregion
    }
}
