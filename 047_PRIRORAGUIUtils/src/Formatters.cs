/*
 * WPF value converters that turn enums and numbers from the network and display layers into
 * strings, visibilities, booleans and brushes for data bindings, and in a few cases turn them
 * back. Each converter class holds no per-call state and exposes a shared static Instance
 * (VisibilityValidityConverter also has HiddenInstance), so many bindings can reuse one object.
 * Most failure paths log an error through AssistantSite.Log.TraceEvent and return
 * DependencyProperty.UnsetValue, which WPF treats as "no value", so the binding falls back to its
 * FallbackValue or the property default. The only state kept beyond a call is the label brush
 * table, which is built once in a static constructor.
 */
using GUIUtils;
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.DisplayNames;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace PRIRORA.GUIUtils {

    /// <summary>
    /// Converts between Visibility and InputValidity/OutputValidity in both directions. The
    /// direction is picked from the runtime type of the value, not from which interface method WPF
    /// calls, so Convert and ConvertBack can each serve either side of a binding.
    /// </summary>
    public sealed class VisibilityValidityConverter : IValueConverter {
        /// <summary>
        /// Visibility returned for the invalid validity states; KnownValid always gives Visible
        /// whatever this holds.
        /// </summary>
        private readonly Visibility _invalidOrUnknownVisibility;

        /// <summary>
        /// Defaults to Collapsed, so invalid elements take no layout space unless the caller asks
        /// for another value.
        /// </summary>
        public VisibilityValidityConverter (Visibility invalidOrUnknownVisibility = Visibility.Collapsed) {
            _invalidOrUnknownVisibility = invalidOrUnknownVisibility;
        }

        /// <summary>
        /// Two preset instances: Collapsed removes the element from layout, while Hidden keeps its
        /// space reserved and only stops drawing it.
        /// </summary>
        private static readonly VisibilityValidityConverter s_instance = new VisibilityValidityConverter (Visibility.Collapsed);
        private static readonly VisibilityValidityConverter s_hiddenInstance = new VisibilityValidityConverter (Visibility.Hidden);

        public static VisibilityValidityConverter Instance => s_instance;
        public static VisibilityValidityConverter HiddenInstance => s_hiddenInstance;

        // From Visibility => InputValidity or OutputValidity
        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters",
            MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // A null value cannot be classified either way, so it is logged and left unset rather
            // than guessed.
            if (value is null) {
                AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "VisibilityValidityConverter.Convert: value must be non-null");
                return DependencyProperty.UnsetValue;
            }
            // A Visibility value is mapped to validity. Only Visible counts as valid: Hidden and
            // Collapsed both become KnownInvalid, and ChangedInvalid is never produced in this
            // direction. Any other value type goes to ConvertBack, which handles the
            // validity-to-Visibility direction.
            if (value is Visibility) {
                if (targetType == typeof (InputValidity))
                    return ((Visibility) value == Visibility.Visible) ? InputValidity.KnownValid : InputValidity.KnownInvalid;
                if (targetType == typeof (OutputValidity))
                    return ((Visibility) value == Visibility.Visible) ? OutputValidity.KnownValid : OutputValidity.KnownInvalid;
                // Reached when the value is a Visibility but the binding target is neither
                // validity enum, such as a bool property.
                AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "VisibilityValidityConverter.Convert: Unsupported target type");
                return DependencyProperty.UnsetValue;
            }
            else
                return ConvertBack (value, targetType, parameter, culture);
        }

        // From InputValidity or OutputValidity => Visibility
        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters",
            MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Also reached from Convert with a null value only if the caller skips Convert's own
            // null check, so the guard is repeated here.
            if (value is null) {
                AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "VisibilityValidityConverter.ConvertBack: value must be non-null");
                return DependencyProperty.UnsetValue;
            }
            // The target type is checked before the value type, so a validity value bound to
            // anything other than a Visibility property is rejected here.
            if (targetType != typeof (Visibility)) {
                AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "VisibilityValidityConverter.ConvertBack: Unsupported target type");
                return DependencyProperty.UnsetValue;
            }
            
            // KnownInvalid and ChangedInvalid both map to the configured invalid visibility. For
            // example, with HiddenInstance, ChangedInvalid becomes Hidden. Members not named in
            // the switch fall through to the error log below.
            if (value is InputValidity newVis) {
                switch (newVis) {
                    case InputValidity.KnownInvalid: case InputValidity.ChangedInvalid: return _invalidOrUnknownVisibility;
                    case InputValidity.KnownValid: return Visibility.Visible;
                }
            }
            // Same mapping for OutputValidity; a second pattern variable is needed because newVis
            // is already in scope.
            if (value is OutputValidity newVis2) {
                switch (newVis2) {
                    case OutputValidity.KnownInvalid: case OutputValidity.ChangedInvalid: return _invalidOrUnknownVisibility;
                    case OutputValidity.KnownValid: return Visibility.Visible;
                }
            }
            // Reached for values of any other type and for validity members the switches do not
            // list.
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "VisibilityValidityConverter.ConvertBack: Cannot convert back value");
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Maps SampleRate values to display names and back, using SampleRateDisplayNames for both
    /// directions.
    /// </summary>
    public sealed class SampleRateConverter : IValueConverter {
        private static readonly SampleRateConverter s_instance = new SampleRateConverter();

        public static SampleRateConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Convert cannot fail: null or any non-SampleRate value yields the literal "unknown",
            // with no log entry, unlike the other converters here.
            if (value is SampleRate rate)
                return SampleRateDisplayNames.ToDisplayName (rate);
            return "unknown";
        }

        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters",
            MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Only strings that ToSampleRate turns into a SampleRate succeed; the type pattern
            // rejects a null result, which then reaches the error log.
            if (value is string str) {
                if (SampleRateDisplayNames.ToSampleRate (str) is SampleRate rate)
                    return rate;
            }
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "SampleRateConverter: ConvertBack unexpected value type");
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Maps SyncSource values to display strings and back, using SyncSourceHelpers for both
    /// directions.
    /// </summary>
    public sealed class SyncSourceConverter : IValueConverter {
        private static readonly SyncSourceConverter s_instance = new SyncSourceConverter();

        public static SyncSourceConverter Instance => s_instance;

        /// <summary>Called by WPF to convert the value into a string</summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value is SyncSource syncSrc) {
                // An empty string from ToDisplayString is treated as "no display form" and sent to
                // the error path, so a blank label is never returned.
                string syncStr = SyncSourceHelpers.ToDisplayString (syncSrc);
                if (syncStr != string.Empty)
                    return syncStr;
            }
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "SyncSourceConverter: Cannot convert value to a SyncSource string");
            return DependencyProperty.UnsetValue;
        }

        /// <summary>Called by WPF to convert the string into a proper value</summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // ToSyncSource follows the TryParse pattern; its out value is used only when it
            // returns true.
            if (value is string str && SyncSourceHelpers.ToSyncSource (str, out SyncSource syncSrc))
                return syncSrc;
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "SyncSourceConverter: Cannot convert back value to a SyncSource");
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Formats numbers with a format string passed as the converter parameter, with two optional
    /// markers parsed out of that string: "INF" followed by an integer threshold, and "CHANNEL" for
    /// channel labels. The ValueConversion attribute names int to string, but Convert also formats
    /// double values and, in channel mode, numeric strings.
    /// </summary>
    [ValueConversion (typeof (int), typeof (string))]
    public sealed class IntStringFormatter : IValueConverter {
        private static readonly IntStringFormatter s_instance = new IntStringFormatter();
        public static IntStringFormatter Instance => s_instance;

        /// <summary>
        /// Parameter string format can be:
        /// If no format: {format},Inf{Infinity Threshold},{default unit}
        /// If format exists: {format} Inf{Infinity Threshold}{default unit}
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {

            // Worked example: with parameter "{0:F1}INF1000", infThreshold becomes 1000 and str
            // becomes "{0:F1}". A double of 1500 then gives "INFINITY", and 12.34 gives "12.3"
            // formatted with the binding culture.
            if (parameter is object) {
                string str = parameter.ToString ();
                // -1 means no threshold. Because the check below is "> 0", a failed TryParse
                // (which sets 0) or a zero threshold also turns the INFINITY cutoff off.
                int infThreshold = -1;
                string defaultUnit = "";
                // Matching is case-sensitive on the uppercase marker. Everything after INF must
                // parse as an integer, and everything from INF onward is cut before CHANNEL is
                // searched. So "{0}CHANNELINF5" keeps channel mode, while "{0}INF5CHANNEL" fails
                // the parse and loses the CHANNEL marker with the cut.
                if (str.Contains ("INF")) {
                    int.TryParse (str.Substring (str.IndexOf ("INF", StringComparison.Ordinal) + 3), out infThreshold);
                    str = str.Substring (0, str.IndexOf ("INF", StringComparison.Ordinal));
                }
                // Everything from CHANNEL onward is removed and channel mode is switched on. For
                // example, "{0:D2}CHANNEL" with the int 5 gives "CH 05", and with 0 or a negative
                // number it gives "CH ---".
                if (str.Contains ("CHANNEL")) {
                    defaultUnit = "CHANNEL";
                    str = str.Substring (0, str.IndexOf ("CHANNEL", StringComparison.Ordinal));
                }
                // If stripping the markers leaves an empty or whitespace format, no formatting
                // happens and the value's own ToString is returned. For example, the parameter
                // "CHANNEL" alone returns "5" rather than a CH label.
                if (!string.IsNullOrWhiteSpace (str)) {
                    if (!string.IsNullOrEmpty (defaultUnit)) {
                        if (defaultUnit == "CHANNEL" && value is int) {
                            if ((int)value <= 0) {
                                return "CH ---";
                            } else {
                                return "CH " + string.Format (culture, str, (int)value);
                            }
                        }
                        // In channel mode, strings are parsed as integers. Text that does not
                        // parse leaves result at 0 and so shows "CH ---".
                        if (defaultUnit == "CHANNEL" && value is string) {
                            int result = 0;
                            int.TryParse (value as string, out result);
                            if (result <= 0) {
                                return "CH ---";
                            } else {
                                return "CH " + string.Format (culture, str, result);
                            }
                        }
                        // Any other value type in channel mode, including double and null, shows
                        // the placeholder instead of a number.
                        return "CH ---";
                    } else if (value is double doubleValue) {
                        if (infThreshold > 0 && doubleValue > infThreshold) {
                            return "INFINITY";
                        } else {
                            return string.Format (culture, str, doubleValue);
                        }
                    } else if (value is int intValue) {
                        if (infThreshold > 0 && intValue > infThreshold) {
                            return "INFINITY";
                        } else {
                            return string.Format (culture, str, intValue);
                        }
                    }
                }
            }
            // Also the result when the parameter is null. A null value gives an empty string
            // instead of null.
            return value?.ToString () ?? "";
        }

        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // ConvertBack is one-way only: it logs and leaves the source unchanged.
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "IntStringFormatter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Turns a PathMainSoloFeedPoint into its full display name through SoloFeedNames; this
    /// converter works one way only.
    /// </summary>
    public sealed class SoloFeedNamesConverter : IValueConverter {
        private static readonly SoloFeedNamesConverter s_instance = new SoloFeedNamesConverter();

        public static SoloFeedNamesConverter Instance => s_instance;

        /// <summary>Called by WPF to convert the value into a string</summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // The target type must be exactly string and is checked before the value, so a binding
            // whose target property is typed object, such as Content, is rejected here.
            if (targetType != typeof (string)) {
                AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "SoloFeedNamesConverter: Expecting to convert to string");
                return DependencyProperty.UnsetValue;
            }
            // Null means nothing is selected and shows as empty text without a log entry.
            if (value is null)
                return "";
            // Exact runtime type comparison rather than an "is" test, so only a boxed
            // PathMainSoloFeedPoint itself is accepted.
            if (value.GetType () != typeof (PathMainSoloFeedPoint)) {
                AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "SoloFeedNamesConverter: Unexpected value type");
                return DependencyProperty.UnsetValue;
            }
            return SoloFeedNames.FullDisplayName ((PathMainSoloFeedPoint) value);
        }

        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "SoloFeedNamesConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Turns a SoloBusToFeed value, or anything whose text names one, into its full display name;
    /// this converter works one way only.
    /// </summary>
    public sealed class SoloBusConverter : IValueConverter {
        private static readonly SoloBusConverter s_instance = new SoloBusConverter();

        public static SoloBusConverter Instance => s_instance;

        /// <summary>Called by WPF to convert the value into a string</summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // UnsetValue is passed through without logging, so a binding whose source has not
            // resolved adds no error entry.
            if (value == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;
            if (value is null)
                return "";
            // Parsing the ToString text accepts the enum itself, its member name as a string, or a
            // numeric string. Enum.TryParse matches names case-sensitively by default and accepts
            // any integer text even if no member has that value.
            if (Enum.TryParse (value.ToString (), out SoloBusToFeed feed))
                return SoloFeedNames.FullDisplayName (feed);

            // The runtime type is logged to help find which binding supplied an unexpected value.
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "SoloBusConverter: Unexpected value type '{0}'", value.GetType ());
            return DependencyProperty.UnsetValue;
        }

        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "SoloBusConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Maps a DisplayUnits value to its unit suffix text; this converter works one way only.
    /// </summary>
    public sealed class DisplayUnitsConverter : IValueConverter {
        private static readonly DisplayUnitsConverter s_instance = new DisplayUnitsConverter();

        public static DisplayUnitsConverter Instance => s_instance;

        /// <summary>Called by WPF to convert the value into a string</summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value is DisplayUnits units)
                switch (units) {
                    // Frequency deliberately gets no suffix, the same as any member not listed,
                    // which reaches the default case.
                    case DisplayUnits.Frequency: return "";
                    case DisplayUnits.Seconds: return "s";
                    case DisplayUnits.Milliseconds: return "ms";
                    case DisplayUnits.Meters: return "m";
                    case DisplayUnits.Centimeters: return "cm";
                    case DisplayUnits.Feet: return "ft";
                    case DisplayUnits.Inches: return "in";
                    default: return "";
                }

            // Non-DisplayUnits values, including null, are logged; an unlisted DisplayUnits member
            // is not.
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "DisplayUnitsConverter: Cannot convert non-DisplayUnits value");
            return DependencyProperty.UnsetValue;
        }

        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "DisplayUnitsConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Multi-binding converter that reports whether the first two bound values are equal; values
    /// after index 1 are ignored.
    /// </summary>
    public sealed class EqualityConverter : IMultiValueConverter {
        public static EqualityConverter Instance { get; } = new EqualityConverter();

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Fewer than two inputs cannot be compared and leave the target unset.
            if (values.Length < 2) {
                AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "EqualityConverter: There should be 2 or more value inputs to this converter");
                return DependencyProperty.UnsetValue;
            }
            // A null on either side counts as not equal, even when both are null.
            if (values[0] is null || values[1] is null)
                return false;

            if (parameter != null) {
                // An enum Type given as the parameter switches to comparing member names. A
                // parameter that is not an enum Type falls through to the general comparison at
                // the end.
                if (parameter is Type enumType && enumType.IsEnum) {
                    if ((values[0].GetType ().IsEnum || values[1].GetType ().IsEnum)) {
                        if ((values[0].GetType ().IsEnum && values[1].GetType ().IsEnum)) {
                            // Both values must be of enumType or its underlying integer type, as
                            // Enum.GetName requires. Matching names mean matching members, for
                            // example two boxed copies of the same member.
                            string val0 = Enum.GetName (enumType, values[0]);
                            string val1 = Enum.GetName (enumType, values[1]);
                            return val0 == val1 || val0 is object && val0.Equals (val1);
                        } else if (values[0] is int || values[1] is int) {
                            // One enum value and one int are compared by the names they map to in
                            // the parameter's enum. For example, a member with value 2 and the int
                            // 2 match. A value with no defined name gives false.
                            string val = Enum.GetName (parameter as Type, values[0]);
                            return val is object && val.Equals (Enum.GetName (parameter as Type, values[1]));
                        }
                    }
                    // Reached when the parameter is an enum Type but the pair is not enum+enum or
                    // enum+int, for example two strings. This returns UnsetValue, not false.
                    return DependencyProperty.UnsetValue;
                }
            }
            // The general case also compares string forms, so the int 5 and the string "5" match,
            // as do an enum member and a string holding its name.
            return values[0].Equals (values[1]) || values[0].ToString ().Equals (values[1].ToString ());
        }

        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "EqualityConverter: ConvertBack not supported");
            // ConvertBack returns null instead of an array, after logging.
            return null;
        }
    }

    /// <summary>
    /// Looks up a glow brush in the application resources by a key chosen per LED colour. Unknown,
    /// Off and Closed share the plain "Glow" key. Application.Current must be set.
    /// </summary>
    public sealed class LedColourToGlowBrushConverter : IValueConverter {
        private static readonly LedColourToGlowBrushConverter s_instance = new LedColourToGlowBrushConverter();

        public static LedColourToGlowBrushConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value is LedColourType ledColour) {
                object brush = null;
                // Resources are looked up on every call rather than cached, so each conversion
                // uses whatever resource is under that key at the time.
                switch (ledColour) {
                    case LedColourType.Unknown: brush = Application.Current.TryFindResource ("Glow"); break;
                    case LedColourType.Off: brush = Application.Current.TryFindResource ("Glow"); break;
                    case LedColourType.Red: brush = Application.Current.TryFindResource ("RedGlow"); break;
                    case LedColourType.Green: brush = Application.Current.TryFindResource ("GreenGlow"); break;
                    case LedColourType.Blue: brush = Application.Current.TryFindResource ("BlueGlow"); break;
                    case LedColourType.Cyan: brush = Application.Current.TryFindResource ("CyanGlow"); break;
                    case LedColourType.Magenta: brush = Application.Current.TryFindResource ("MagentaGlow"); break;
                    case LedColourType.Yellow: brush = Application.Current.TryFindResource ("YellowGlow"); break;
                    case LedColourType.Orange: brush = Application.Current.TryFindResource ("OrangeGlow"); break;
                    case LedColourType.Purple: brush = Application.Current.TryFindResource ("PurpleGlow"); break;
                    case LedColourType.LightGreen: brush = Application.Current.TryFindResource ("LightGreenGlow"); break;
                    case LedColourType.Pink: brush = Application.Current.TryFindResource ("PinkGlow"); break;
                    case LedColourType.LightBlue: brush = Application.Current.TryFindResource ("LightBlueGlow"); break;
                    case LedColourType.Closed: brush = Application.Current.TryFindResource ("Glow"); break;
                }
                // TryFindResource gives null when the key is not defined; that case, like a colour
                // the switch does not list, goes to the error log.
                if (brush != null)
                    return brush;
            }
            else if (value == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            // Reached for non-LedColourType values and for missing resources; UnsetValue input has
            // already returned above without a log entry.
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "LedColourToGlowBrushConverter: Cannot convert value '{0}' to a brush", value);
            return DependencyProperty.UnsetValue;
        }

        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "LedColourToGlowBrushConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Chooses the text brush drawn over an LED of each colour: dark grey (48,48,48) over the
    /// lighter colours and near-white (254,254,254) over the darker ones and Closed.
    /// </summary>
    public sealed class LedColourToLabelBrushConverter : IValueConverter {
        /// <summary>
        /// One table shared by every binding; the same brush objects are returned each time rather
        /// than new ones.
        /// </summary>
        private static readonly Dictionary<LedColourType, SolidColorBrush> s_brushesByLedColour;
        private static readonly LedColourToLabelBrushConverter s_instance;

        /// <summary>
        /// Creating the instance before the table is fine, because the table is read only inside
        /// Convert, which cannot run until the static constructor has finished.
        /// </summary>
        static LedColourToLabelBrushConverter() {
            s_instance = new LedColourToLabelBrushConverter();
            s_brushesByLedColour = new Dictionary<LedColourType, SolidColorBrush> {
                { LedColourType.Unknown, new SolidColorBrush (Color.FromRgb (48, 48, 48)) },
                { LedColourType.Off, new SolidColorBrush (Color.FromRgb (48, 48, 48)) },
                { LedColourType.Red, new SolidColorBrush (Color.FromRgb (254, 254, 254)) },
                { LedColourType.Green, new SolidColorBrush (Color.FromRgb (48, 48, 48)) },
                { LedColourType.Blue, new SolidColorBrush (Color.FromRgb (254, 254, 254)) },
                { LedColourType.Cyan, new SolidColorBrush (Color.FromRgb (48, 48, 48)) },
                { LedColourType.Magenta, new SolidColorBrush (Color.FromRgb (254, 254, 254)) },
                { LedColourType.Yellow, new SolidColorBrush (Color.FromRgb (48, 48, 48)) },
                { LedColourType.Orange, new SolidColorBrush (Color.FromRgb (48, 48, 48)) },
                { LedColourType.Purple, new SolidColorBrush (Color.FromRgb (254, 254, 254)) },
                { LedColourType.LightGreen, new SolidColorBrush (Color.FromRgb (48, 48, 48)) },
                { LedColourType.Pink, new SolidColorBrush (Color.FromRgb (48, 48, 48)) },
                { LedColourType.LightBlue, new SolidColorBrush (Color.FromRgb (48, 48, 48)) },
                { LedColourType.Closed, new SolidColorBrush (Color.FromRgb (254, 254, 254)) },
            };
            // The brushes are handed to AppResourceHelpers.FreezeResources only after the table is
            // complete, so every entry is covered.
            AppResourceHelpers.FreezeResources (s_brushesByLedColour.Values);
        }

        public static LedColourToLabelBrushConverter Instance => s_instance;

        /// <summary>
        /// For use from code rather than bindings. The colour must be in the table: otherwise
        /// Convert returns UnsetValue, and the cast to Brush throws.
        /// </summary>
        public static Brush ConvertToLabelBrush(LedColourType ledColour) => (Brush) Instance.Convert (ledColour, typeof (object), null, System.Globalization.CultureInfo.CurrentCulture);

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Null, non-LedColourType values and colours missing from the table all fail the
            // combined test and are logged.
            if (value is LedColourType ledColour && s_brushesByLedColour.TryGetValue (ledColour, out SolidColorBrush brush))
                return brush;

            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "LedColourToLabelBrushConverter: Cannot convert value to a brush");
            return DependencyProperty.UnsetValue;
        }

        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "LedColourToLabelBrushConverter: Cannot convert back value to a LedColourType.");
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Negates a bool in both directions, so a two-way binding to an inverted flag round-trips:
    /// true becomes false on the way out and back to true on the way in.
    /// </summary>
    public class NegateBoolConverter : IValueConverter {
        private static readonly NegateBoolConverter s_instance = new NegateBoolConverter();

        public static NegateBoolConverter Instance => s_instance;

        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Non-bool input, including null, is logged and left unset instead of being treated as
            // false.
            if (value is bool boolValue)
                return !boolValue;
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "NegateBoolConverter: cannot Convert non-bool value");
            return DependencyProperty.UnsetValue;
        }

        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value is bool boolValue)
                return !boolValue;
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "NegateBoolConverter: cannot ConvertBack non-bool value");
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Same resource lookup as LedColourToGlowBrushConverter, but with "Path"-prefixed keys;
    /// Unknown, Off and Closed share "PathGlow".
    /// </summary>
    public sealed class LedColourToPathGlowBrushConverter : IValueConverter {
        private static readonly LedColourToPathGlowBrushConverter s_instance = new LedColourToPathGlowBrushConverter();

        public static LedColourToPathGlowBrushConverter Instance => s_instance;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value is LedColourType ledColour) {
                object brush = null;
                switch (ledColour) {
                    case LedColourType.Unknown: brush = Application.Current.TryFindResource ("PathGlow"); break;
                    case LedColourType.Off: brush = Application.Current.TryFindResource ("PathGlow"); break;
                    case LedColourType.Red: brush = Application.Current.TryFindResource ("PathRedGlow"); break;
                    case LedColourType.Green: brush = Application.Current.TryFindResource ("PathGreenGlow"); break;
                    case LedColourType.Blue: brush = Application.Current.TryFindResource ("PathBlueGlow"); break;
                    case LedColourType.Cyan: brush = Application.Current.TryFindResource ("PathCyanGlow"); break;
                    case LedColourType.Magenta: brush = Application.Current.TryFindResource ("PathMagentaGlow"); break;
                    case LedColourType.Yellow: brush = Application.Current.TryFindResource ("PathYellowGlow"); break;
                    case LedColourType.Orange: brush = Application.Current.TryFindResource ("PathOrangeGlow"); break;
                    case LedColourType.Purple: brush = Application.Current.TryFindResource ("PathPurpleGlow"); break;
                    case LedColourType.LightGreen: brush = Application.Current.TryFindResource ("PathLightGreenGlow"); break;
                    case LedColourType.Pink: brush = Application.Current.TryFindResource ("PathPinkGlow"); break;
                    case LedColourType.LightBlue: brush = Application.Current.TryFindResource ("PathLightBlueGlow"); break;
                    case LedColourType.Closed: brush = Application.Current.TryFindResource ("PathGlow"); break;
                }
                // A missing resource or an unlisted colour leaves brush null and reaches the error
                // log.
                if (brush != null)
                    return brush;
            }
            else if (value == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            // UnsetValue input returned earlier without logging; everything else reaching here is
            // logged.
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "LedColourToPathGlowBrushConverter: Cannot convert value to a brush.");
            return DependencyProperty.UnsetValue;
        }

        [SuppressMessage ("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.Diagnostics.TraceSource.TraceEvent(System.Diagnostics.TraceEventType,System.Int32,System.String)")]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            AssistantSite.Log.TraceEvent (TraceEventType.Error, 0, "LedColourToPathGlowBrushConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
    }
}
