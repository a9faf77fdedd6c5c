/*
 * Turns a pair of bound values, a layer count and a view height, into Visible only when the height
 * is one of four fixed sizes and the count matches it, and into Collapsed otherwise. Bad input is
 * logged through GuiTrace and yields UnsetValue, and the binding is one-way.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public sealed class ColumnSpanToVisiblityMeterBridgeConverter : IMultiValueConverter
    {
        #region Constants
        /// <summary>
        /// The heights are one to four times 226, and each one requires twice as many layers as its
        /// multiple.
        /// </summary>
        private const double OneLineHeight = 226.0;
        private const double TwoLineHeight = 452.0;
        private const double ThreeLineHeight = 678.0;
        private const double FourLineHeight = 904.0;
        #endregion//Constants

        #region Constructors
        public ColumnSpanToVisiblityMeterBridgeConverter() { }
        #endregion

        #region Instance
        /// <summary>
        /// Each read of Instance creates a new converter; it holds no state, so this only costs an
        /// allocation.
        /// </summary>
        public static ColumnSpanToVisiblityMeterBridgeConverter Instance
        {
            get { return new ColumnSpanToVisiblityMeterBridgeConverter(); }
        }
        #endregion

        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length < 2)
            {
                GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "ColumnSpanToVisiblityMeterBridgeConverter: Must have 2 values to compare.");
                return DependencyProperty.UnsetValue;
            }
            // Checks every element, including any beyond the first two, which are otherwise
            // ignored.
            if (values.Any(item => item is null))
            {
                GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "ColumnSpanToVisiblityMeterBridgeConverter: Must have 2 non-null values to compare.");
                return DependencyProperty.UnsetValue;
            }
            if (!(values[0] is int) || !(values[1] is double))
            {
                return DependencyProperty.UnsetValue;
            }

            var numberOfLayers = (int)values[0];
            var viewHeight = (double)values[1];
            // Uses exact double equality. For example, height 452.0 with 4 layers gives Visible,
            // while 452.0 with 3 layers, or 451.9 with 4, gives Collapsed.
            return viewHeight == OneLineHeight && numberOfLayers == 2 || viewHeight == TwoLineHeight && numberOfLayers == 4 ||
                   viewHeight == ThreeLineHeight && numberOfLayers == 6 || viewHeight == FourLineHeight && numberOfLayers == 8
                ? Visibility.Visible
                : Visibility.Collapsed;
        }//Convert

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "ColumnSpanToVisiblityMeterBridgeConverter: ConvertBack not supported");
            return new object[] { DependencyProperty.UnsetValue };
        }//ConvertBack
        #endregion//IMultiValueConverter Members
    }//ColumnSpanToVisiblityMeterBridgeConverter
}//PRIRORA.GUIUtils
