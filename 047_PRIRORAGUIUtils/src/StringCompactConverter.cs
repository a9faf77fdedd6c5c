using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using GUIUtils;

using PRIRORA.Severity;
using PRIRORA.UtilsLib.Strings;
using PRIRORA.GUIUtils.Text;

namespace PRIRORA.GUIUtils
{
	/// <summary>
	///   Converter class for string compaction.
	/// </summary>
	public sealed class StringCompactConverter : IMultiValueConverter
	{
		/// <summary>
		///   Gets the instance of the converter.
		/// </summary>
		private static readonly StringCompactConverter instance = new StringCompactConverter();
		/// <summary>
		/// Shared stateless instance used by every binding.
		/// </summary>
		public static StringCompactConverter Instance => instance;

		/// <summary>
		///   The convert method.
		/// </summary>
		/// <param name="values">
		///   The values the target value is derived from. The first element must be the string for compaction, the second element the containing visual. 
        ///   Supplementary parameters can be set in ConverterParameter as a | delimited string as MaxWidth|FontSize|FontWeight
        ///   Eg - a maxWidth of 120 and fontSize of 16 could be specified as '120|16'
        ///        a maxWidth and Fontsize with Bold weighting could be '120|16|Bold'
        ///   Fontsize and weighting are both optional.
        ///   MaxWidth appears to scale around 1.18 times the number of compacted characters. e.g. 17 will fit 14 characters.
        ///   (Changed from |Normal above as a string can be 'Regular' too which can induce problems.)
		/// </param>
		/// <param name="targetType">
		///   The type of binding target property.
		/// </param>
		/// <param name="parameter">The | delimited format parameters, as described above.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		///   The modified string.
		/// </returns>
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            // Exactly two bound values are required: the text and a Visual used for measuring. A
            // missing Visual gives UnsetValue even when the text is null.
            if (values.Length != 2) {
                GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
                    "StringCompactConverter: incorrect number of input values");
                return DependencyProperty.UnsetValue;
            }
			string toCompact = values[0] as string;
			Visual containingVisual = values[1] as Visual;
            if (containingVisual == null)
            {
                GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
                    "StringCompactConverter: a Visual must be specified");
                return DependencyProperty.UnsetValue;
            }
			// Null or non-string text is returned as null, and a missing parameter returns the
			// text unchanged, so compaction only runs when a format parameter is given.
			if (toCompact != null)
			{
				// Parse parameters if there are any
				string formatParam = parameter as string;
				if (!string.IsNullOrWhiteSpace(formatParam))
				{
					var parameters = formatParam.Split('|');
					
					// Without a size part the font size is 11, the same as defaultFontSize.
					int fontSize = 11;
					FontWeight fontWeight = FontWeights.Normal;
                    int maxWidth = int.MaxValue;

					switch (parameters.Length)
					{
						// All parameters set
						case 3:
                            // "Normal" is not matched and falls to the default branch; it is still
                            // rendered normal, only with an information trace.
                            switch (parameters[2])
                            {
                                case "Bold":
                                    fontWeight = FontWeights.Bold;
                                    break;
                                case "Regular":
                                    fontWeight = FontWeights.Regular;
                                    break;
                                default:
                                    GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Information, 0,
                                        "StringCompactConverter: Font weight of " + parameters[2] + " not handled, defaulting to Normal");
                                    break;
                            }
							fontSize = ParseIntParameter(parameters[1], "Font Size", defaultFontSize);
							// A bad width part keeps int.MaxValue, so any text fits and nothing is
							// compacted.
							maxWidth = ParseIntParameter(parameters[0], "Maximum width", maxWidth);
							break;
						case 2:
							fontSize = ParseIntParameter(parameters[1], "Font Size", defaultFontSize);
							maxWidth = ParseIntParameter(parameters[0], "Maximum width", maxWidth);
							break;
						case 1:
							maxWidth = ParseIntParameter(parameters[0], "Maximum width", maxWidth);
							break;
						// Four or more parts keep all defaults, so the width stays unlimited and
						// the text is returned unchanged after measuring.
						default:
							GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Warning, 0,
								"StringCompactConverter: wrong number of parameters supplied");
							break;

					}
					toCompact = CompactString(containingVisual, toCompact, maxWidth, fontSize, fontWeight);
				}
			}

			return toCompact;
		}

		private static int ParseIntParameter(string value, string name, int defaultValue)
		{
			try
			{
				// Convert.ToInt32 of null gives 0 rather than throwing, while an empty string
				// throws and falls back to the default.
				return System.Convert.ToInt32(value);
			}
			catch (Exception)
			{
				GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Information, 0,
					$"StringCompactConverter: {name} of {value} not handled, defaulting to {defaultValue}");
			}

			return defaultValue;

		}

		/// <summary>
		/// The loop measures the text and, while it is too wide, first tries word abbreviation and
		/// then vowel removal. It stops when the text fits, when it is one character or less, or
		/// when vowel removal leaves nothing or changes nothing.
		/// </summary>
		private static string CompactString(Visual visual, string compactChars, int maxWidth, int fontSize, FontWeight fontWeight)
        {
            while (true)
            {
                // Check if the string already fits
				var ft = FormattedTextUtils.MakeFormattedTextWithDefaults(visual, compactChars, Brushes.Black, fontSize);
                ft.SetFontWeight(fontWeight);
                // Return string if it fits
                if (ft.Width <= maxWidth)
					return compactChars;

				// Otherwise, continue to try to compact the string
				string originalChars = compactChars;
                if (compactChars.Length <= 1)
                {
                    return originalChars;
                }

                string abbrevChars;
                if (StringCompactLibrary.AbbreviateWords(originalChars, out abbrevChars, AbbreviationInvariantCaseEquivalent.UpperAndLower))
                {
                    // Each successful abbreviation starts a new measure-and-shrink pass on the
                    // shorter text.
                    return CompactString(visual, abbrevChars, maxWidth, fontSize, fontWeight);
                }

                string contractedChars = StringCompactLibrary.RemoveVowels(compactChars);
                if (string.IsNullOrEmpty(contractedChars))
                {
                    // Vowel removal that leaves nothing returns that empty result, not the last
                    // string that was tried.
                    return contractedChars;
                }
                if (contractedChars == compactChars)
                {
                    return compactChars;
                }
                compactChars = contractedChars;
            }
		}

        ///<inheritdoc/>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			GuiUtilsCentralRegistry.GuiUtilsTrace.TraceEvent(TraceEventType.Error, 0,
				"StringCompactConverter: ConvertBack not supported");
			// One UnsetValue comes back, whatever the number of target types.
			return new object[] { DependencyProperty.UnsetValue };
        }
		#region Private Static Fields

		/// <summary>
		///   The default font Size
		/// </summary>
		private const int defaultFontSize = 11;

		#endregion Private Static Fields
	}
}
