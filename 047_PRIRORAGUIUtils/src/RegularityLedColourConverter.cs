/*
 * Converts an AssignerRegularity to an LED colour. ByMeasureAndCell and ByContainerAndCell are
 * forced to orange, and every other value gets the colour from
 * ColourConstants.GetRegularityColour. Any other input, null included, is traced and gives
 * UnsetValue.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	/// A Converter that converts an AssignerRegularity value to the LED colour used to display it.
	/// </summary>
	public sealed class RegularityLedColourConverter : IValueConverter
    {
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        private static readonly RegularityLedColourConverter s_instance = new RegularityLedColourConverter();
        /// <summary>
        /// One shared instance, so bindings can reuse a single converter object.
        /// </summary>
        public static RegularityLedColourConverter Instance => s_instance;


        #region IValueConverter Members

        ///<inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The is test is false for null, so null goes to the error branch instead of failing
            // the unboxing cast.
            if (value is AssignerRegularity)
            {
                AssignerRegularity r = (AssignerRegularity) value;
                // These two values never reach GetRegularityColour. Changing their colour means
                // editing this branch.
                if (r == AssignerRegularity.ByMeasureAndCell ||
                    r == AssignerRegularity.ByContainerAndCell)
                {
                    return LedColourType.Orange;
                }
                else
                {
                    return ColourConstants.GetRegularityColour(r);
                }
            }
            else
            {
                GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
                    "RegularityLedColourConverter: Cannot convert a non-AssignerRegularity value");
                return DependencyProperty.UnsetValue;
            }
        }

        ///<inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
                    "RegularityLedColourConverter: ConvertBack not supported");
            // Conversion is one-way. Returning UnsetValue tells a two-way binding to leave its
            // source unchanged.
            return DependencyProperty.UnsetValue;
        }
        
        #endregion IValueConverter Members
    }
}
