/*
 * Shows an enum value as upper-case text and parses text back to the binding's enum type, with
 * both directions going through Operator.EnumConverterUtils.
 */
using System;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public sealed class EnumToUpperStringConverter : IValueConverter
    {
        // Singleton 
        public EnumToUpperStringConverter() { }
        private static readonly EnumToUpperStringConverter s_instance = new EnumToUpperStringConverter();
        public static EnumToUpperStringConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IValueConverter Members

        public object Convert(object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // ToUpper uses the current culture, not the culture argument of the binding.
            return (Operator.EnumConverterUtils.EnumToString(value).ToUpper());
        }//Convert

        public object ConvertBack(object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The text is passed on as received, without undoing the upper-casing, together with
            // the binding's target type.
            return Operator.EnumConverterUtils.StringToEnum(value.ToString(), targetType);
        }//ConvertBack
        #endregion
    }//EnumToUpperStringConverter
}//PRIRORA-GUIUtils
