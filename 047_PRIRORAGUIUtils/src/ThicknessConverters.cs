using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converter that converts a value to a thickness in a particular direction
    /// </summary>
    public sealed class ThicknessConverter : IValueConverter 
    {
        public ThicknessConverter()
        {
        }

        public static ThicknessConverter Instance { get { return new ThicknessConverter(); } }

        #region IValueConverter Members
        /// <summary>
        /// Accepts only a single direction word, because just one value is bound.
        /// </summary>
        public object Convert(
            Object value,
            Type targetType,                        //expected
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            string param = parameter as string;

            // Direction is checked trimmed and case-insensitively here, but the original untrimmed
            // parameter is what gets forwarded.
            if (param != null && new string[] { "left", "top", "right", "bottom" }.Contains(param.Trim().ToLower()))
                return ThicknessMultiConverter.Instance.Convert(new object[] { value }, targetType, parameter, culture);
            else
                return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(
            Object value,
            Type targetType,  //expected
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
        #endregion
    }
    
    /// <summary>
    /// Converts zero or more double parameters into a thickness
    /// </summary>    
    public sealed class ThicknessMultiConverter : IMultiValueConverter  
    {
        public ThicknessMultiConverter()
        {
        }

        public static ThicknessMultiConverter Instance { get { return new ThicknessMultiConverter(); } }

        #region IValueConverter Members
        /// <summary>
        /// Builds a Thickness by assigning each bound double to the side named at the same position
        /// in the parameter.
        /// </summary>
        public object Convert(
            Object[] value,
            Type targetType,                        //expected as Thickness
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            //parameter is a whitespace separated string of directions ("left", "top", "right", "bottom")
            //where the ith direction specifies what the ith double value converted from refers to

            string param = parameter as string;
            if (param != null && param.Length > 0)
            {
                // Splitting on null separators means any whitespace; empty entries are dropped, so
                // "left  top" gives two directions.
                string[] directions = param.ToLower(culture).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // Sides not named in the parameter stay at zero.
                Thickness thickness = new Thickness();

                //set the thickness based on what direction each value maps to
                for (int direction_id = 0; direction_id < directions.Length; direction_id++)
                {
                    // The ith word maps to the ith value, so there must be at least as many values
                    // as words, otherwise the index throws; an unset or null value gives no result,
                    // and any other value is converted to a double.
                    if (value[direction_id] == DependencyProperty.UnsetValue || value[direction_id] == null)
                        return DependencyProperty.UnsetValue;
                    switch (directions[direction_id])
                    {
                        case "left": thickness.Left = System.Convert.ToDouble(value[direction_id], culture); break;
                        case "right": thickness.Right = System.Convert.ToDouble(value[direction_id], culture); ; break;
                        case "top": thickness.Top = System.Convert.ToDouble(value[direction_id], culture); break;
                        case "bottom": thickness.Bottom = System.Convert.ToDouble(value[direction_id], culture); break;
                        // One unknown word discards the whole result, even if earlier sides were
                        // already set.
                        default: return DependencyProperty.UnsetValue;
                    }
                }

                return thickness;
            }
            else
                return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(
            Object value,
            Type[] targetType,  //expected as a Thickness
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
        #endregion
    }
}
