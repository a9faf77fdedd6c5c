/*
 * Single-value front end for ReversePolishMultiConverter: it wraps the bound value in a
 * one-element array and passes the target type, parameter and culture on unchanged, so both
 * converters share one evaluation.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows;



namespace PRIRORA.GUIUtils
{
    public sealed class ReversePolishConverter : IValueConverter 
    {

        public ReversePolishConverter()
        {
        }

        /// <summary>
        /// Each read returns a new instance rather than a shared one.
        /// </summary>
        public static ReversePolishConverter Instance { get { return new ReversePolishConverter(); } }

        #region IValueConverter Members
        public object Convert(
            Object value,
            Type targetType,                        //expected
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            return ReversePolishMultiConverter.Instance.Convert(new object[] { value }, targetType, parameter, culture);
        }

        public object ConvertBack(
            Object value,
            Type targetType,  //expected
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            // No reverse conversion exists; a two-way binding throws here.
            throw new NotSupportedException("Cannot convert back");
        }
        #endregion
    }
}
