namespace PRIRORA.GUIUtils
{
	using System;
	using System.Diagnostics;
	using System.Globalization;
	using System.Linq ;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Media;
	using NT = PRIRORA.NetworkTypes;
	using ST = global::GUIUtils.Trace;

	/// <summary>
	/// Converts a <see cref="NT.LedColourType"/> to a <see cref="Brush"/> (and vice versa).
	/// </summary>
	public sealed class LedColourToFillBrushConverter : IValueConverter
	{
		/// <summary>
		/// For convenience, initialize a singleton instance to handle the most common case.
		/// </summary>
		private static readonly LedColourToFillBrushConverter s_instance;


		/// <summary>
		/// Mapping for enum value to brush value.
		/// </summary>
		private static readonly Dictionary<NT.LedColourType, Brush> s_brushesByLedColour;
		

		/// <summary>
		/// Mapping for brush value to enum value.
		/// </summary>
		private static readonly Dictionary<Brush, NT.LedColourType> s_ledColoursByBrush;


		/// <summary>
		/// Mapping for enum value to brush value.
		/// </summary>
		private static readonly Dictionary<NT.LedColourType, Brush> s_brushesByLedColourSaturated;
		

		/// <summary>
		/// Mapping for brush value to enum value.
		/// </summary>
		private static readonly Dictionary<Brush, NT.LedColourType> s_ledColoursByBrushSaturated;


		/// <summary>
		/// Static constructor.
		/// </summary>
		static LedColourToFillBrushConverter()
		{
			// The instance is created before the dictionaries are filled. This is safe because the
			// instance constructor does not use them.
			s_instance = new LedColourToFillBrushConverter();

			// Static initializer for our brushes - each corresponds to a LED colour
			s_brushesByLedColour = new Dictionary<NT.LedColourType, Brush>()
			{
				{ NT.LedColourType.Off,        Brushes.Transparent },
				{ NT.LedColourType.White,      Brushes.White },
				{ NT.LedColourType.Red,        new SolidColorBrush(Color.FromRgb(253,  87, 87)) },
				{ NT.LedColourType.Green,      new SolidColorBrush(Color.FromRgb( 93, 232, 87)) },
				{ NT.LedColourType.Blue,       new SolidColorBrush(Color.FromRgb(133, 133, 243)) },
				{ NT.LedColourType.Cyan,       new SolidColorBrush(Color.FromRgb(108, 246, 246)) },
				{ NT.LedColourType.Magenta,    new SolidColorBrush(Color.FromRgb(246, 114, 246)) },
				{ NT.LedColourType.Yellow,     new SolidColorBrush(Color.FromRgb(245, 250, 22)) },
				{ NT.LedColourType.Orange,     new SolidColorBrush(Color.FromRgb(244, 158, 85)) },
				{ NT.LedColourType.Purple,     new SolidColorBrush(Color.FromRgb(173, 100, 243)) },
				{ NT.LedColourType.LightGreen, new SolidColorBrush(Color.FromRgb(155, 251, 205)) },
				{ NT.LedColourType.Pink,       new SolidColorBrush(Color.FromRgb(248, 139, 194)) },
				{ NT.LedColourType.LightBlue,  new SolidColorBrush(Color.FromRgb(157, 157, 255)) },
				{ NT.LedColourType.Unchanged,  Brushes.Black },
			};

			// Static initializer for our enum values - each corresponds to a fill brush
			s_ledColoursByBrush = s_brushesByLedColour.ToDictionary(pair => pair.Value, pair => pair.Key);

			// Do the same thing for saturated LEDs
			// Static initializer for our brushes - each corresponds to a LED colour
			s_brushesByLedColourSaturated = new Dictionary<NT.LedColourType, Brush>()
			{
				{ NT.LedColourType.Off,         Brushes.Transparent           },
				{ NT.LedColourType.White,       Brushes.White                 },
				{ NT.LedColourType.Red,         Brushes.Red                   },
				{ NT.LedColourType.Green,       Brushes.Green                 },
				{ NT.LedColourType.Blue,        Brushes.Blue                  },
				{ NT.LedColourType.Cyan,        Brushes.Cyan                  },
				{ NT.LedColourType.Magenta,     Brushes.Magenta               },
				{ NT.LedColourType.Yellow,      Brushes.Yellow                },
				{ NT.LedColourType.Orange,      Brushes.Orange                },
				{ NT.LedColourType.Purple,      Brushes.Purple                },
				{ NT.LedColourType.LightGreen,  Brushes.LightGreen            },
				{ NT.LedColourType.Pink,        Brushes.Pink                  },
				{ NT.LedColourType.LightBlue,   Brushes.LightBlue             },
				{ NT.LedColourType.Unchanged,   Brushes.Black                 },
			} ;

			// Static initializer for our enum values - each corresponds to a fill brush
			s_ledColoursByBrushSaturated = s_brushesByLedColourSaturated.ToDictionary(pair => pair.Value, pair => pair.Key);

			//Freeze the 'saturated' colours - making them immutable and thread safe.
			AppResourceHelpers.FreezeResources ( s_brushesByLedColourSaturated.Values ) ;

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LedColourToFillBrushConverter"/> class.
		/// </summary>
		public LedColourToFillBrushConverter()
		{
		}

		/// <summary>
		/// Gets a singleton instance.
		/// </summary>
		public static LedColourToFillBrushConverter Instance { get { return s_instance; } }


		/// <summary>
		/// Converts a <see cref="NT.LedColourType"/> to a <see cref="Brush"/>.
		/// </summary>
		/// <param name="value">The <see cref="NT.LedColourType"/>.</param>
		/// <param name="targetType">Ignored.</param>
		/// <param name="parameter">An optional parameter which can be:
		///
		/// "Solid"
		/// "SolidSemiTransparent"
		/// "Saturated"
		///
		/// If it is not supplied, "Solid" is used.
		/// </param>
		/// <param name="culture">Ignored.</param>
		/// <returns>
		/// A <see cref="Brush"/>, or <see cref="DependencyProperty.UnsetValue"/> if the value cannot be converted.
		/// </returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Find the converted value - note that we bullshit a little with Off. This corresponds to the
			// implications of the Off type, which is supposed to mean that the other LED is supposed drive
			// the control to its natural state. In this converter, it is natural to paint an Off LED
			// as Cyan. It looks less like an off LED, but gives a more informative conversion.
			string fillModeLiteral = parameter as string;

			if (value is NT.LedColourType)
			{
				var ledColourType = (NT.LedColourType)value;

				// Off is drawn as Cyan. Because of this, Off never converts to Transparent, and a
				// Cyan brush converts back to Cyan, not Off.
				if (ledColourType == NT.LedColourType.Off)
				{
					ledColourType = NT.LedColourType.Cyan;
				}

				Brush newColour;

				// Select the appropriate dictionary
				Dictionary<NT.LedColourType, Brush> destinationDictionary = null;

				// No parameter means Solid. SolidSemiTransparent uses the same table, and any
				// other string, such as "Gradient", finds no table and falls through to
				// UnsetValue.
				if (fillModeLiteral == null)
				{
					destinationDictionary = s_brushesByLedColour;
				}
				else if (EqualsIgnoreCase(fillModeLiteral, "Solid") || EqualsIgnoreCase(fillModeLiteral, "SolidSemiTransparent"))
				{
					destinationDictionary = s_brushesByLedColour;
				}
				else if (EqualsIgnoreCase(fillModeLiteral, "Saturated"))
				{
					destinationDictionary = s_brushesByLedColourSaturated;
				}

				if (destinationDictionary != null && destinationDictionary.TryGetValue(ledColourType, out newColour))
				{
					return newColour;
				}
			}

			// UnsetValue input, such as a binding that is not yet resolved, returns UnsetValue
			// without tracing.
			if (value != DependencyProperty.UnsetValue)
			{
				ST.trace.TraceEvent(TraceEventType.Error, 0, "LedColourToFillBrushConverter: Cannot convert value '{0}' to a {1}", value, fillModeLiteral == null ? "brush" : fillModeLiteral + " brush");
			}

			return DependencyProperty.UnsetValue;
		}

		/// <summary>
		/// Converts a <see cref="Brush"/> to a <see cref="NT.LedColourType"/>.
		/// </summary>
		/// <param name="value">The <see cref="Brush"/>.</param>
		/// <param name="targetType">Ignored.</param>
		/// <param name="parameter">See convert.</param>
		/// <param name="culture">Ignored.</param>
		/// <returns>
		/// A <see cref="NT.LedColourType"/>, or <see cref="DependencyProperty.UnsetValue"/> if the value cannot be converted.
		/// </returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string fillModeLiteral = parameter as string;

			var brush = value as Brush;

			if (brush != null)
			{
				NT.LedColourType newLedColour;

				// Select the appropriate dictionary
				Dictionary<Brush, NT.LedColourType> destinationDictionary = null;

				if (fillModeLiteral == null)
				{
					destinationDictionary = s_ledColoursByBrush;
				}
				else if (EqualsIgnoreCase(fillModeLiteral, "Solid"))
				{
					destinationDictionary = s_ledColoursByBrush;
				}
				else if (EqualsIgnoreCase(fillModeLiteral, "Saturated"))
				{
					destinationDictionary = s_ledColoursByBrushSaturated;
				}
				else if (EqualsIgnoreCase(fillModeLiteral, "SolidSemiTransparent"))
				{
					// SolidSemiTransparent uses the plain table, matching Convert.
					destinationDictionary = s_ledColoursByBrush;
				}

				if (destinationDictionary != null && destinationDictionary.TryGetValue(brush, out newLedColour))
				{
					return newLedColour;
				}
			}

			if (value != DependencyProperty.UnsetValue)
			{
				ST.trace.TraceEvent(TraceEventType.Error, 0, "LedColourToFillBrushConverter: Cannot convert " + (fillModeLiteral == null ? "brush" : fillModeLiteral + " brush") + " back to a LedColourType.");
			}

			return DependencyProperty.UnsetValue;
		}

		/// <summary>
		/// Converts a <see cref="NT.LedColourType"/> to a solid colour <see cref="Brush"/>.
		/// </summary>
		/// <param name="ledColour">The <see cref="NT.LedColourType"/>.</param>
		/// <returns>
		/// A <see cref="Brush"/>.
		/// </returns>
		public static Brush ConvertToSolidBrush(NT.LedColourType ledColour)
		{
			return (Brush)LedColourToFillBrushConverter.Instance.Convert(ledColour, typeof(object), "Solid", CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Converts a <see cref="NT.LedColourType"/> to a solid colour <see cref="Brush"/>.
		/// </summary>
		/// <param name="ledColour">The <see cref="NT.LedColourType"/>.</param>
		/// <param name="adjustBrightnessBy">Adjust the brightness of the colour by this amount.</param>
		/// <returns>
		/// A <see cref="Brush"/>.
		/// </returns>
		public static Brush ConvertToSolidBrush(NT.LedColourType ledColour, int adjustBrightnessBy)
		{
			var solidBrush = (SolidColorBrush)Instance.Convert(ledColour, typeof(object), "Solid", CultureInfo.CurrentCulture);

			// If Convert fails, the result is UnsetValue. The null check does not catch that; the
			// cast throws first.
			if (solidBrush == null)
			{
				return null;
			}

			var col = solidBrush.Color;
			// The sum is clamped to 0..255 before narrowing. For example, 245 + 20 gives 255, and
			// 87 - 100 gives 0.
			Func<byte, byte> adjustAndLimitByte = newByte => (byte)Math.Min(Math.Max(newByte + adjustBrightnessBy, 0), byte.MaxValue);

			// Color is a struct copy, so the shared brush's colour is left untouched.
			col.R = adjustAndLimitByte(col.R);
			col.G = adjustAndLimitByte(col.G);
			col.B = adjustAndLimitByte(col.B);

			return new SolidColorBrush(col);
		}

		/// <summary>
		/// Converts a <see cref="NT.LedColourType"/> to a greyscale solid colour <see cref="Brush"/>.
		/// </summary>
		/// <param name="ledColour">The <see cref="NT.LedColourType"/>.</param>
		/// <returns>
		/// A <see cref="Brush"/>.
		/// </returns>
		public static Brush ConvertToSolidBrushGreyScale(NT.LedColourType ledColour)
		{
			var solidBrush = (SolidColorBrush)Instance.Convert(ledColour, typeof(object), "Solid", CultureInfo.CurrentCulture);

			if (solidBrush == null)
			{
				return null;
			}

			var col = solidBrush.Color;
			// This is an unweighted mean of the three channels. Red 253,87,87 gives 427/3, which
			// is 142.
			byte triadeAverage = (byte)((col.R + col.G + col.B) / 3);

			col.R = triadeAverage;
			col.G = triadeAverage;
			col.B = triadeAverage;

			return new SolidColorBrush(col);
		}

		/// <summary>
		/// Converts a <see cref="NT.LedColourType"/> to a solid colour <see cref="Brush"/>.
		/// </summary>
		/// <param name="ledColour">The <see cref="NT.LedColourType"/>.</param>
		/// <param name="adjustBrightnessBy">Adjust the brightness of the colour by this amount.</param>
		/// <param name="fractionGrey">Convert the colour to this fractional greyscale (1 is greyscale, 0 is normal)</param>
		/// <returns>
		/// A <see cref="Brush"/>.
		/// </returns>
		public static Brush ConvertToSolidBrushGreyScale(NT.LedColourType ledColour, int adjustBrightnessBy, double fractionGrey = 1.0)
		{
			// A fractionGrey of 0 keeps the brightened colour, and 1 gives full grey. Values
			// outside 0..1 can push a channel past 0..255, and Convert.ToByte then throws.
			double fractionNotGrey = 1.0 - fractionGrey;
			var solidBrush = (SolidColorBrush)Instance.Convert(ledColour, typeof(object), "Solid", CultureInfo.CurrentCulture);

			if (solidBrush == null)
			{
				return null;
			}

			var col = solidBrush.Color;
			Func<byte, byte> adjustAndLimitByte = newByte => (byte)Math.Min(Math.Max(newByte + adjustBrightnessBy, 0), byte.MaxValue);

			col.R = adjustAndLimitByte(col.R);
			col.G = adjustAndLimitByte(col.G);
			col.B = adjustAndLimitByte(col.B);
			// The average is taken after brightening, so the grey level follows the adjusted
			// colour.
			byte triadeAverage = (byte)((col.R + col.G + col.B) / 3);

			// Convert.ToByte rounds instead of truncating. For example, 142 × 0.5 + 253 × 0.5 =
			// 197.5, which rounds to 198.
			col.R = System.Convert.ToByte((triadeAverage * fractionGrey) + (col.R * fractionNotGrey));
			col.G = System.Convert.ToByte((triadeAverage * fractionGrey) + (col.G * fractionNotGrey));
			col.B = System.Convert.ToByte((triadeAverage * fractionGrey) + (col.B * fractionNotGrey));

			return new SolidColorBrush(col);
		}

		/// <summary>
		/// Converts a <see cref="NT.LedColourType"/> to a <see cref="Brush"/> using the "SolidSemiTransparent" fill mode.
		/// </summary>
		/// <param name="ledColour">The <see cref="NT.LedColourType"/>.</param>
		/// <returns>
		/// A <see cref="Brush"/>.
		/// </returns>
		public static Brush ConvertToSemiTransparentFillBrush(NT.LedColourType ledColour)
		{
			return (Brush)LedColourToFillBrushConverter.Instance.Convert(ledColour, typeof(object), "SolidSemiTransparent", CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Converts a <see cref="NT.LedColourType"/> to a <see cref="Brush"/> using the "Gradient" fill mode.
		/// </summary>
		/// <param name="ledColour">The <see cref="NT.LedColourType"/>.</param>
		/// <returns>
		/// A <see cref="Brush"/>.
		/// </returns>
		public static Brush ConvertToGradientFillBrush(NT.LedColourType ledColour)
		{
			// No table matches "Gradient", so this always goes through the unconvertible path.
			return LedColourToFillBrushConverter.Instance.Convert(ledColour, typeof(object), "Gradient", CultureInfo.CurrentCulture) as Brush;
		}

		private static bool EqualsIgnoreCase(string value, string other)
		{
			// Mode names match without regard to case. For example, "saturated" selects the
			// saturated table.
			return string.Equals(value, other, StringComparison.InvariantCultureIgnoreCase);
		}
    }
}
