using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using GUIUtils;

using PRIRORA.DisplayUtils;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	///   Converter that converts a value of the MsgDisplayType enum to a Brush to display associated with given value.
	/// </summary>
	public sealed class MsgDisplayTypeToBrushConverter : IValueConverter
	{
		#region Private Static Fields

		/// <summary>
		/// The two shared instances differ only in the brush used for Normal and for unknown
		/// values: white text for foreground, transparent fill for background.
		/// </summary>
		private static readonly MsgDisplayTypeToBrushConverter _colourForegroundInstance = new MsgDisplayTypeToBrushConverter(Brushes.White);
		private static readonly MsgDisplayTypeToBrushConverter _colourBackgroundInstance = new MsgDisplayTypeToBrushConverter(Brushes.Transparent);

		#endregion Private Static Fields

		private readonly Brush defaultBrush;
		private readonly Dictionary<MsgDisplayType, Brush> msgDisplayTypeKeysForegroundValues;

		#region Constructors

		/// <summary>
		///   Instantiates a new instance of this converter.
		/// </summary>
		/// <param name="defaultBrush">
		///   The Brush to return in cases where the colour is not recognised.
		/// </param>
		public MsgDisplayTypeToBrushConverter(Brush defaultBrush)
		{
			// Normal maps to the default brush, so a Normal message looks the same as an
			// unrecognised value.
			this.defaultBrush = defaultBrush;
			msgDisplayTypeKeysForegroundValues = new Dictionary<MsgDisplayType, Brush>
			{
				{ MsgDisplayType.Error, Brushes.Red },
				{ MsgDisplayType.Warning, Brushes.DarkOrange },
				{ MsgDisplayType.Info, Brushes.CornflowerBlue },
				{ MsgDisplayType.Verbose, Brushes.ForestGreen },
				{ MsgDisplayType.Detail, Brushes.BlueViolet },
				{ MsgDisplayType.Highlight, this.defaultBrush },
				{ MsgDisplayType.Normal, this.defaultBrush }
			};
		}

		#endregion Constructors

		/// <summary>
		///   Gets the colour foreground (text) value converter's instance.
		/// </summary>
		public static MsgDisplayTypeToBrushConverter ForegroundInstance => _colourForegroundInstance;

		/// <summary>
		///   Gets the colour background converter's instance.
		/// </summary>
		public static MsgDisplayTypeToBrushConverter BackgroundInstance => _colourBackgroundInstance;

		#region IValueConverter Members

		///<inheritdoc/>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or non-enum value throws on the unboxing cast below, and the catch turns that
			// into UnsetValue so the binding falls back instead of failing.
			try
			{
				var msgDisplayType = (MsgDisplayType)value;
				return msgDisplayTypeKeysForegroundValues.ContainsKey(msgDisplayType)
							 ? msgDisplayTypeKeysForegroundValues[msgDisplayType]
							 : defaultBrush;
			}
			catch (Exception)
			{
				GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(
					TraceEventType.Error, 0,
					"MsgDisplayTypeToBrushConverter: Cannot convert non-MsgDisplayType value!");
				return DependencyProperty.UnsetValue;
			}
		}

		///<inheritdoc/>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Nothing is ever written back to the source; the call only traces and returns null.
			GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(
				TraceEventType.Error, 0,
				"MsgDisplayTypeToBrushConverter: Cannot convert backwards!");
			return null;
		}

		#endregion IValueConverter Members
	}
}
