/*
 * Returns whether the IList in the first value contains the second value, using the list's own
 * Contains. The result is inverted when the parameter is the boolean true.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    public class ListContainsValueConverter : IMultiValueConverter
    {
        public static ListContainsValueConverter Instance { get; } = new ListContainsValueConverter();

        public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
        {
            // Any other shape of input, including a null item to look for, yields unset without
            // logging.
            if ( values == null || values.Length != 2 )
                return DependencyProperty.UnsetValue;

            if ( values[0] == null || values[1] == null )
                return DependencyProperty.UnsetValue;

            var list = values[0] as IList;
            if ( list == null )
                return DependencyProperty.UnsetValue;

            bool isNegated = false;
            // Only a boxed bool negates. A string parameter such as "True" leaves the result
            // un-negated.
            if ( parameter is bool )
                isNegated = (bool)parameter;

            return isNegated ? !list.Contains( values[1] ) : list.Contains( values[1] );
        }

        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
        {
            GuiTrace.Log.TraceEvent( TraceEventType.Error, 0, "ListContainsValueConverter: ConvertBack not supported" );
            // Conversion back only logs and returns null.
            return null;
        }
    }
}
