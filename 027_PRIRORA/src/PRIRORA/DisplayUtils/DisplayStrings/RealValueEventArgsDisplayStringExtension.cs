/*
 * Formats a real control value as text with units. RealDisplayString picks the effective or the
 * stored value, runs it through DisplayAsUnitsConverterExtensions.GetDisplayValue, and chooses a
 * formatter by DisplayAs. Some cases format the converted value and others the unconverted
 * displayValue. The formatters build ValueDisplayText objects whose Value, UnitsSuffix and Units
 * are set separately. Several outputs are forms that RealValueEventArgsParseHelper reads back:
 * "Off", "None", the balance text and the ratio text.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.Severity;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
	public static class RealValueEventArgsDisplayStringExtension
	{
		/// <summary>
		/// Shown, with no units, when the unit conversion fails.
		/// </summary>
		public const string ErrorString = "????";
		static readonly SeverityTraceSource traceSource = new SeverityTraceSource("RealValueEventArgsDisplayHelper");

		/// <summary>
		/// Adds the handler to the static ConversionChanged event; it stays attached for as long as
		/// that event holds it.
		/// </summary>
		public static void RegisterDisplayStringChangedCallback(EventHandler onDisplayStringChanged) =>
			DisplayAsUnitsConverterExtensions.ConversionChanged += onDisplayStringChanged;

		public static ValueDisplayText RealDisplayString(this RealValueEventArgs realValueEventArgs, RealPrepareEventArgs prepareEventArgs, int? desiredMaxChars = null, bool displaySuitableForInputDesired = false)
		{
			ValueDisplayText displayText;
			var displayAs = prepareEventArgs.DisplayAs;
			var displayUnits = prepareEventArgs.DisplayUnits;
			// A DisplayRealValueEventArgs shows its EffectiveValue. When
			// displaySuitableForInputDesired is true, or the args are a plain RealValueEventArgs,
			// the stored RealValue is shown instead.
			var displayValue = realValueEventArgs is DisplayRealValueEventArgs displayRealValueEventArgs && !displaySuitableForInputDesired
				? displayRealValueEventArgs.EffectiveValue
				: realValueEventArgs.RealValue;

			// value holds the unit-converted number. The Degrees, Time, Distance, Deployment,
			// OutputDitherBits and default cases format it; the other cases format displayValue as
			// received.
			if (!DisplayAsUnitsConverterExtensions.GetDisplayValue(displayAs, displayValue, displayUnits, out var value))
			{
				displayText = new ValueDisplayText(ErrorString);
				traceSource.TraceEvent(TraceEventType.Error, 0, "RealDisplayString() failed to convert {0} into {1}", displayAs, displayUnits);
			}
			else
			{
				switch (displayAs)
				{
					case DisplayAs.Gain:
						// Anything below -85 reads as "Off". Otherwise the option selects one
						// decimal place, and without it NumberDisplayString uses two.
						displayText = !(displayValue < -85) ? NumberDisplayString(displayValue, "dB", Options.Options.SingleDecimalPlaceGainDisplay ? (int?)1 : null) : new ValueDisplayText("Off");
						break;
					case DisplayAs.Dbu:
						displayText = NumberDisplayString(displayValue, "dBu");
						break;
					case DisplayAs.Spl:
						displayText = new ValueDisplayText(displayValue.ToString("F1", CultureInfo.CurrentCulture))
						{
							UnitsSuffix = "dBSPL",
							Units = "dBSPL"
						};
						break;
					case DisplayAs.DBFS:
						displayText = NumberDisplayString(displayValue, "dBFS");
						break;
					case DisplayAs.Frequency:
						// Values outside ScaledMin..ScaledMax show as "Off", which ParseFrequency
						// maps back to a travel end.
						if (displayValue < prepareEventArgs.ScaledMin || displayValue > prepareEventArgs.ScaledMax)
							displayText = new ValueDisplayText("Off");
						else
							displayText = FrequencyDisplayString(displayValue, prepareEventArgs.TravelMax);
						break;
					case DisplayAs.Degrees:
						displayText = TimeDisplayString(value, displayUnits);
						break;
					case DisplayAs.Percent:
						displayText = PercentDisplayString(displayValue);
						break;
					case DisplayAs.OuterEarPhase:
						displayText = RatioDisplayString(displayValue);
						break;
					case DisplayAs.PercentLR:
					case DisplayAs.ParametricGain:
					case DisplayAs.AsyncLatency:
						displayText = PercentDisplayString(displayValue);
						break;
					case DisplayAs.Percent1dp:
						displayText = PercentDisplayString(displayValue);
						break;
					case DisplayAs.PercentHPLowPass:
						displayText = BalanceDisplayString(displayValue, 0, 1, 'F', 'R', desiredMaxChars);
						break;
					case DisplayAs.PercentTB:
						displayText = BalanceDisplayString(displayValue, 0, 1, 'B', 'T', desiredMaxChars);
						break;
					case DisplayAs.PercentNegPos:
						displayText = BalanceDisplayString(displayValue, -1, 1, 'L', 'R', desiredMaxChars);
						break;
					case DisplayAs.Acceleration:
						displayText = NumberDisplayString(displayValue, "m/s");
						break;
					case DisplayAs.Time:
						displayText = DelayDisplayString(value, displayUnits);
						break;
					case DisplayAs.Distance:
					case DisplayAs.Distance_Dupl:
						displayText = IntegerDisplayString(value);
						break;
					case DisplayAs.ImpulseResponse:
						displayText = new ValueDisplayText(displayValue.ToString("0.###", CultureInfo.CurrentCulture))
						{
							UnitsSuffix = "mV/Pa",
							Units = "mV/Pa"
						};
						break;
					case DisplayAs.Deployment:
						// RealValueConstants maps the pseudo-infinite value back to infinity
						// before it is formatted with two decimals.
						displayText = NumberDisplayString(RealValueConstants.MapPseudoInfinityToInfinity(value));
						break;
					case DisplayAs.VolumeFollower:
					case DisplayAs.RemoteMonitor:
						displayText = new ValueDisplayText(string.Empty) { Units = string.Empty, UnitsSuffix = string.Empty };
						break;
					case DisplayAs.ACN:
						displayText = NumberDisplayString(displayValue, "stn");
						break;
					case DisplayAs.BpmDisplay:
						displayText = NumberDisplayString(displayValue, "BPM");
						break;
					case DisplayAs.DistanceImperial:
						displayText = LoudnessDisplayString(displayValue, displayUnits);
						break;
					case DisplayAs.AsyncLatencyForDebounce:
						displayText = NumberDisplayString(displayValue, "ms/20dB");
						break;
					case DisplayAs.NormaliseValue:
						displayText = NumberDisplayString(displayValue, "dBTP");
						break;
					case DisplayAs.AutoPanSpreadDistance:
						displayText = NumberDisplayString(displayValue, "m");
						break;
					case DisplayAs.AutoPanLfoSteps:
						displayText = LfoStepsDisplayString(displayValue);
						break;
					case DisplayAs.OutputDitherBits:
						// Returns at once with no units or suffix; a depth of 1 shows as "None",
						// the word the parser turns back into 1.
						int outputDitherBits = Convert.ToInt32(value);
						return new ValueDisplayText((outputDitherBits == 1) ? "None" : outputDitherBits.ToString(CultureInfo.CurrentCulture));
					case DisplayAs.OuterEarPinna:
						displayText = DegreesDisplayString(displayValue);
						break;
					case DisplayAs.OuterEarPinna2:
						displayText = DegreesDisplayString(displayValue);
						break;
					case DisplayAs.Percent1dpFaderTrim:
						displayText = PercentDisplayString(displayValue);
						break;
					case DisplayAs.LowXOverFrequency:
						displayText = IntegerDisplayString(displayValue, "Fr", true);
						break;
					default:
						displayText = NumberDisplayString(value);
						break;
				}
			}
			return displayText;
		}

		internal static ValueDisplayText NumberDisplayString(double value, string units = "", int? precision = null)
		{
			// Without a precision the value gets two decimals. Precision 1 builds "F1", so -6.04
			// prints as "-6.0" where '.' is the separator.
			var format = precision is not null ? string.Format(CultureInfo.InvariantCulture, $"F{precision}") : "F2";
			return new ValueDisplayText(value.ToString(format, CultureInfo.CurrentCulture)) { UnitsSuffix = units, Units = units };
		}

		internal static ValueDisplayText IntegerDisplayString(double value, string units = "", bool separateWithUnitsWithSpace = true)
		{
			// Convert.ToInt32 rounds half to even, so 2.5 gives 2 and 3.5 gives 4.
			var displayText = Convert.ToInt32(value).ToString(CultureInfo.CurrentCulture);
			return new ValueDisplayText(displayText)
			{
				UnitsSuffix = units,
				Units = units,
				SeparateUnitsWithSpace = separateWithUnitsWithSpace
			};
		}

		public static ValueDisplayText PercentDisplayString(double percentValue) => NumberDisplayString(percentValue, "%");

		internal static ValueDisplayText DegreesDisplayString(double value) => NumberDisplayString(value, "°");

		private static ValueDisplayText RatioDisplayString(double value)
		{
			var left = Convert.ToInt32(value);
			// The input is the right-hand share: 70 prints as "30:70", which ParseRatio turns back
			// into 70.
			return new ValueDisplayText(new StringBuilder().Append(100 - left).Append(":").Append(left).ToString());
		}

		private static ValueDisplayText BalanceDisplayString(double value, double minValue, double maxValue, char firstDesired, char secondDesired, int? desiredMaxChars)
		{
			// Maps minValue..maxValue onto 0..100. With -1..1 and 0.4, left is 100 × 1.4 / 2 = 70
			// and right is 30.
			var left = Convert.ToInt32(100 * (value - minValue) / (maxValue - minValue));
			var right = 100 - left;
			string displayValue;
			// Below seven characters only the larger side is shown, such as "70R" for the example
			// above, or "L><R" at exactly 50/50. Otherwise the full "L30/70R" form is used, and
			// ParseBalance reads its first number back.
			if (desiredMaxChars is not null && desiredMaxChars.Value < 7)
			{
				if (right > 50)
				{
					displayValue = new StringBuilder().Append(firstDesired).Append(right).ToString();
				}
				else if (right < 50)
				{
					displayValue = new StringBuilder().Append(left).Append(secondDesired).ToString();
				}
				else
				{
					displayValue = $"{firstDesired}><{secondDesired}";
				}
			}
			else
			{
				displayValue = new StringBuilder().Append(firstDesired).Append(right).Append("/").Append(left).Append(secondDesired).ToString();
			}
			return new ValueDisplayText(displayValue);
		}

		private static ValueDisplayText FrequencyDisplayString(double value, double travelMax)
		{

			ValueDisplayText displayText;
			// Values of 1000 and up are shown in kHz with two decimals, so 2500 gives "2.50".
			// Below that, the decimals depend on travelMax: two up to 10, one up to 100, otherwise
			// none.
			if (value >= 1000)
			{
				displayText = new ValueDisplayText((value / 1000.0).ToString("F2", CultureInfo.CurrentCulture)) { UnitsSuffix = "kHz" };
			}
			else
			{
				var format = travelMax <= 10 ? "F2" : (travelMax <= 100 ? "F1" : "F0");
				displayText = new ValueDisplayText(value.ToString(format, CultureInfo.CurrentCulture)) { UnitsSuffix = "Hz" };
			}
			displayText.Units = displayText.UnitsSuffix;
			return displayText;
		}

		private static ValueDisplayText DelayDisplayString(double value, DisplayUnits units)
		{
			ValueDisplayText displayText;
			switch (units)
			{
				case DisplayUnits.Samples:
					displayText = new ValueDisplayText(Convert.ToInt32(value).ToString(CultureInfo.CurrentCulture));
					break;
				case DisplayUnits.Seconds:
					displayText = new ValueDisplayText(value.ToString("F4", CultureInfo.CurrentCulture)) { UnitsSuffix = "s" };
					break;
				case DisplayUnits.Milliseconds:
					displayText = new ValueDisplayText(value.ToString("F3", CultureInfo.CurrentCulture)) { UnitsSuffix = "ms" };
					break;
				case DisplayUnits.Feet:
					displayText = new ValueDisplayText(value.ToString("F2", CultureInfo.CurrentCulture)) { UnitsSuffix = "Fr" };
					break;
				case DisplayUnits.Metres:
					displayText = new ValueDisplayText(value.ToString("F2", CultureInfo.CurrentCulture)) { UnitsSuffix = "m" };
					break;
				case DisplayUnits.Centimetres:
					displayText = new ValueDisplayText(value.ToString("F2", CultureInfo.CurrentCulture)) { UnitsSuffix = "cm" };
					break;
				case DisplayUnits.FeetImperial:
					displayText = new ValueDisplayText(value.ToString("F2", CultureInfo.CurrentCulture)) { UnitsSuffix = "ft" };
					break;
				case DisplayUnits.Inches:
					displayText = new ValueDisplayText(value.ToString("F2", CultureInfo.CurrentCulture)) { UnitsSuffix = "in" };
					break;
				default:
					traceSource.TraceEvent(TraceEventType.Error, 0, "DelayDisplayString(): Don't know how to display as {0}", units);
					displayText = new ValueDisplayText(value.ToString("F", CultureInfo.CurrentCulture));
					break;
			}
			// Units is copied from the suffix, so DelayDisplayString always sets both to the same
			// text; Samples leaves them empty.
			displayText.Units = displayText.UnitsSuffix;
			return displayText;
		}

		private static ValueDisplayText TimeDisplayString(double value, DisplayUnits units)
		{
			ValueDisplayText displayText;
			switch (units)
			{
				case DisplayUnits.Samples:
					displayText = NumberDisplayString(value, "ms");
					break;
				case DisplayUnits.Bpm:
					displayText = new ValueDisplayText(value.ToString("F0", CultureInfo.CurrentCulture)) { UnitsSuffix = "BPM", SeparateUnitsWithSpace = true };
					break;
				case DisplayUnits.Hz:
					displayText = new ValueDisplayText(value.ToString("F3", CultureInfo.CurrentCulture)) { UnitsSuffix = "Hz" };
					break;
				case DisplayUnits.Seconds:
					displayText = new ValueDisplayText(value.ToString("F0", CultureInfo.CurrentCulture)) { UnitsSuffix = "s" };
					break;
				case DisplayUnits.Minutes:
					displayText = new ValueDisplayText(value.ToString("F0", CultureInfo.CurrentCulture)) { UnitsSuffix = "min", SeparateUnitsWithSpace = true };
					break;
				default:
					traceSource.TraceEvent(TraceEventType.Error, 0, "TimeDisplayString(): Don't know how to display as {0}", units);
					// Unknown units are logged and shown in the culture's default fixed-point
					// format with no suffix.
					displayText = new ValueDisplayText(value.ToString("F", CultureInfo.CurrentCulture));
					break;
			}
			displayText.Units = displayText.UnitsSuffix;
			return displayText;
		}

		private static ValueDisplayText LoudnessDisplayString(double value, DisplayUnits units)
		{
			switch (units)
			{
				case DisplayUnits.LogicalLoudnessAbsolute:
					return NumberDisplayString(value, "LKFS");
				case DisplayUnits.LogicalLoudnessRelative:
					return NumberDisplayString(value, "LUFS");
				case DisplayUnits.LoudnessAbsolute:
					return NumberDisplayString(value, "LK");
				case DisplayUnits.LoudnessRelative:
					return NumberDisplayString(value, "LU");
				default:
					return NumberDisplayString(value);
			}
		}

		/// <summary>
		/// FXConstants decides which step counts are infinite; those print as "Infinity", which the
		/// parser maps to int.MaxValue.
		/// </summary>
		private static ValueDisplayText LfoStepsDisplayString(double value) =>
			FXConstants.AutoPanLfoStepsIsConsideredInfinite((int)value)
				? new ValueDisplayText("Infinity")
				: new ValueDisplayText(value.ToString("F0", CultureInfo.CurrentCulture));
	}
}
