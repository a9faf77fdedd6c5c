/*
 * Maps a NoteValue to a canvas offset from the member name of the enum. With parameter "Left" the
 * column depends on whether the name contains Dotted or Triplet. With "Top" the row depends on the
 * duration word in the name. Each step adds 4 plus one button width or height, read from the
 * application resources.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.NetworkTypes.Enums;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	/// An converter that converts two values to the appropriate offset required to display them in the
	/// correct location on a musical score.
	/// </summary>
	public class NoteValueToCanvasLocationConverter : IValueConverter
	{
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		private static readonly NoteValueToCanvasLocationConverter instance = new NoteValueToCanvasLocationConverter();
		public static NoteValueToCanvasLocationConverter Instance => instance;

        #region IValueConverter Members

        ///<inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
			// Exact type comparison, so anything other than a boxed NoteValue is rejected here.
			if (value.GetType() != typeof(NoteValue))
			{
                GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
					"NoteValueToCanvasLocationConverter: value must be a NoteValue entry.");
				return DependencyProperty.UnsetValue;
			}

			string param = parameter.ToString();
			// All later checks are substring tests on this enum member name.
			string val = ((NoteValue)value).ToString();

			if (param == "Left")
			{
				var widthScale  =  Application.Current.FindResource("NoteValue.ButtonWidth");
				int width = 0;

				if (widthScale != null)
				{
					// The resource must hold a boxed double. The cast truncates, so 24.7 becomes
					// 24.
					width = (int)(double)widthScale;
				}
				
				// Dotted is tested first, so a name containing both words counts as dotted. With
				// width 20 the columns are Dotted 2, plain 26, Triplet 50.
				if (val.Contains("Dotted"))
				{
					return 2;
				}
				if (val.Contains("Triplet"))
				{
					return 10 + width * 2;
				}
				return 6 + width;
			}

			if (param == "Top")
            {
				var heightScale = Application.Current.FindResource("NoteValue.ButtonHeight");
				int height = 0;
				
				if (heightScale != null)
				{
					height = (int)(double)heightScale;
				}

				// With height 20 the rows are Whole 2, Half 26, Quarter 50, Eighth 74, Sixteenth
				// 98.
				if (val.Contains("Whole"))
				{
					return 2;
				}
				if (val.Contains("Half"))
				{
					return 6 + height;
				}
				if (val.Contains("Quarter"))
				{
					return 10 + height * 2;
				}
				if (val.Contains("Eighth"))
				{
					return 14 + height * 3;
				}
				if (val.Contains("Sixteenth"))
				{
					return 18 + height * 4;
				}
            }

            // Reached for any parameter other than "Left" or "Top". Also reached for a "Top"
            // request whose name contains none of the five duration words.
            GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
					"NoteValueToCanvasLocationConverter: parameter not recognised. Must be \"Left\" or \"Top\".");
				return DependencyProperty.UnsetValue;
        }

        ///<inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
                    "NoteValueToCanvasLocationConverter: ConvertBack not supported.");
            return DependencyProperty.UnsetValue;
        }

        #endregion IValueConverter Members

    }
}
