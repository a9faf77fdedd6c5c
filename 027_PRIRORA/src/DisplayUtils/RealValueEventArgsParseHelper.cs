/*
 * Turns user-typed text back into a real control value. RealParseString first lets a per-DisplayAs
 * helper handle special words, ratios and balance notation, then checks for infinity text, and
 * finally strips the string to a number scaled by any multiplier a helper set. The display value
 * is then converted to function units by DisplayAsUnitsConverterExtensions, clamped to the travel
 * range and wrapped in RealValueEventArgs. Helpers report a rejected string with false, and leave
 * desiredValue null when the generic numeric parse should run.
 */
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DisplayUtils
{
	static class RealValueEventArgsParseHelper
	{
		static SeverityTraceSource traceSource = new("RealValueEventArgsParseHelper");

		/// <summary>
		/// Returns true only when the converted value lies inside TravelMin..TravelMax. A clamped
		/// value still yields realValueEventArgs but the method returns false, and a failed parse
		/// or conversion leaves realValueEventArgs null.
		/// </summary>
		internal static bool RealParseString(this string valueString, RealPrepareEventArgs prepareEventArgs, out RealValueEventArgs realValueEventArgs)
		{
			realValueEventArgs = null;
			var textChanged = false;
			double? desiredValue = null;
			// Only ParseFrequency changes this, to 1000 when the text contains a 'k'.
			var multiplier = 1.0;
			var displayAs = prepareEventArgs.DisplayAs;
			switch (displayAs)
			{
				case DisplayAs.PercentNegPos:
					if (!ParseBalance(valueString, -1, 1, out desiredValue))
						return false;
					break;
				case DisplayAs.PercentHPLowPass:
					if (!ParseBalance(valueString, 0, 1, out desiredValue))
						return false;
					break;
				case DisplayAs.PercentTB:
					if (!ParseBalance(valueString, 0, 1, out desiredValue))
						return false;
					break;
				case DisplayAs.OuterEarPhase:
					if (!ParseRatio(valueString, out desiredValue))
						return false;
					break;
				case DisplayAs.Frequency:
					if (!ParseFrequency(valueString, prepareEventArgs, out desiredValue, ref multiplier))
						return false;
					break;
				case DisplayAs.Gain:
					{
						// "Off" maps to a fixed -10000 before unit conversion; any other text
						// falls through to the numeric parse.
						if (string.Equals(valueString, "Off", StringComparison.OrdinalIgnoreCase))
							desiredValue = -10000.0;
					}
					break;

				case DisplayAs.AutoPanLfoSteps:
					{
						if (string.Equals(valueString, "Infinity", StringComparison.OrdinalIgnoreCase))
						{
							desiredValue = int.MaxValue;
						}
					}
					break;

				case DisplayAs.OutputDitherBits:
					{
						if (string.Equals(valueString, "None", StringComparison.OrdinalIgnoreCase))
						{
							desiredValue = 1;
						}
					}
					break;
			}
			if (desiredValue is null)
			{
				var isDeployment = prepareEventArgs.DisplayAs == DisplayAs.Deployment;
				// Deployment ranges beyond ±1e11 count as infinite even when finite, and a
				// matching infinity string becomes the pseudo-infinite ±1e12 rather than a true
				// infinity.
				if (double.IsPositiveInfinity(prepareEventArgs.TravelMax) || (isDeployment && prepareEventArgs.TravelMax > 100000000000.0))
				{
					desiredValue = ParseInfinity(double.PositiveInfinity, valueString);
					if (isDeployment && desiredValue is not null)
						desiredValue = 1000000000000.0;
				}

				// This runs after the positive check and only when that check found no infinity.
				if (desiredValue is null && (double.IsNegativeInfinity(prepareEventArgs.TravelMin) || (isDeployment && prepareEventArgs.TravelMin < -100000000000.0)))
				{
					desiredValue = ParseInfinity(double.NegativeInfinity, valueString);
					if (isDeployment && desiredValue is not null)
						desiredValue = -1000000000000.0;
				}
			}
			if (desiredValue is null)
			{
				// Everything except digits, '.', the culture's decimal separator and '-' is stripped,
				// so "2.5 kHz" becomes "2.5", with the 1000 multiplier from ParseFrequency. Group
				// separators are not accepted.
				var s = Regex.Replace(valueString, "[^.0-9" + Regex.Escape(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator) + "-]", "");
				try
				{
					desiredValue = double.Parse(s, NumberStyles.Float, CultureInfo.CurrentCulture) * multiplier;
				}
				catch (FormatException)
				{
					return false;
				}
			}
			if (desiredValue is not null)
			{
				traceSource.TraceEvent(TraceEventType.Information, 0, "RealParseString has display value of {0}", desiredValue.Value);
				// If the converter rejects the value, no event args are produced and the method
				// returns false.
				if (DisplayAsUnitsConverterExtensions.GetFunctionValue(prepareEventArgs.DisplayAs, desiredValue.Value, prepareEventArgs.DisplayUnits, out var value))
				{
					if (value < prepareEventArgs.TravelMin)
					{
						value = prepareEventArgs.TravelMin;
					}
					else if (value > prepareEventArgs.TravelMax)
					{
						value = prepareEventArgs.TravelMax;
					}
					else
					{
						textChanged = true;
					}
					realValueEventArgs = new RealValueEventArgs(value);
				}
			}

			return textChanged;
		}

		private static double? ParseInfinity(double infinity, string valueString)
		{
			// Compares against the current culture's own rendering of infinity; the text only has
			// to begin with it.
			var format = infinity.ToString(CultureInfo.CurrentCulture);
			if (valueString.StartsWith(format, StringComparison.InvariantCultureIgnoreCase))
				return infinity;

			return null;
		}

		private static bool ParseBalance(string valueString, double minValue, double maxValue, out double? desiredValue)
		{
			desiredValue = null;
			var indexOfSlash = valueString.IndexOf('/');
			// Only the part before '/' is read, and everything except digits and '.' is dropped,
			// including '-'. So "L30/70R" becomes "30". The result maps 0..100 linearly from
			// maxValue down to minValue: with -1 and 1, the 30 gives 1 + (-2 × 0.3) = 0.4.
			var s = Regex.Replace(indexOfSlash == -1 ? valueString : valueString.Substring(0, indexOfSlash), "[^.0-9]", "");
			try
			{
				var result = double.Parse(s, CultureInfo.CurrentCulture);
				desiredValue = maxValue + (minValue - maxValue) * (result / 100.0);
			}
			catch (FormatException)
			{
				return false;
			}

			return true;
		}

		private static bool ParseRatio(string valueString, out double? desiredValue)
		{
			desiredValue = null;
			var indexOfColon = valueString.IndexOf(':');
			// Text without a colon is left for the generic numeric parse.
			if (indexOfColon == -1)
				return true;

			var leftString = valueString.Substring(0, indexOfColon);
			var rightString = valueString.Remove(0, indexOfColon + 1);
			try
			{
				var left = double.Parse(leftString, CultureInfo.CurrentCulture);
				var right = double.Parse(rightString, CultureInfo.CurrentCulture);
				// Yields the right-hand share as a percentage: "30:70" gives 100 × 70 / 100 = 70.
				desiredValue = 100.0 * right / (left + right);
			}
			catch (FormatException)
			{
				return false;
			}

			return true;
		}

		private static bool ParseFrequency(string valueString, RealPrepareEventArgs prepareEventArgs, out double? desiredValue, ref double multiplier)
		{
			if (string.Equals(valueString, "Off", StringComparison.OrdinalIgnoreCase))
			{
				// "Off" selects whichever travel end lies outside the scaled range, checking the
				// lower end first; if neither does, the text is rejected.
				if (prepareEventArgs.TravelMin < prepareEventArgs.ScaledMin)
					desiredValue = prepareEventArgs.TravelMin;
				else if (prepareEventArgs.TravelMax > prepareEventArgs.ScaledMax)
					desiredValue = prepareEventArgs.TravelMax;
				else
				{
					desiredValue = null;
					return false;
				}
			}
			else
			{
				// Any 'k', as in "2.5kHz", sets the multiplier; desiredValue stays null so the
				// generic parse applies it.
				if (valueString.ToLower(CultureInfo.CurrentCulture).Contains("k"))
					multiplier = 1000.0;
				desiredValue = null;
			}

			return true;
		}
	}
}
