namespace PRIRORA.GUIUtils
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using NetworkTypes;

    /// <summary>
    /// Converts a path colour code to a specific path brush
    /// </summary>
    public sealed class PathGlowColorConverter : IValueConverter
    {
        /// <summary>
        /// Singleton instance for the converter
        /// </summary>
        private static readonly PathGlowColorConverter s_instance = new PathGlowColorConverter();

        /// <summary>
        /// Gets a <see cref="PathGlowColorConverter"/> instance
        /// </summary>
        /// <value>Singleton object reference</value>
        public static PathGlowColorConverter Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Converts an <see cref="LedColourType"/> to a specific path glow brush
        /// </summary>
        /// <param name="value">Value input (LedColourType)</param>
        /// <param name="targetType">Type to convert to (Brush)</param>
        /// <param name="parameter">Optional data (unused)</param>
        /// <param name="culture">Culture context information (unused)</param>
        /// <returns>Controller colour brush</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not an LedColourType, including null, skips the lookup and falls
            // through to the error trace and UnsetValue below.
            if (value is LedColourType)
            {
                object brush = null;
                // Enum values not listed here leave brush null, so they are reported as a failed
                // conversion rather than getting a default glow.
                switch ((LedColourType)value)
                {
                    // NoColour and Black both map to the plain "PathGlow" resource, so an unlit
                    // path and a black path look the same.
                    case LedColourType.NoColour:
                        // TryFindResource returns null rather than throwing when the key is
                        // missing from the application resources, which the null check below turns
                        // into a traced failure.
                        brush = Application.Current.TryFindResource("PathGlow");
                        break;
                    case LedColourType.Black:
                        brush = Application.Current.TryFindResource("PathGlow");
                        break;
                    case LedColourType.Red: brush = Application.Current.TryFindResource("PathRedGlow");
                        break;
                    case LedColourType.Green:
                        brush = Application.Current.TryFindResource("PathGreenGlow");
                        break;
                    case LedColourType.Blue:
                        brush = Application.Current.TryFindResource("PathBlueGlow");
                        break;
                    case LedColourType.Cyan:
                        brush = Application.Current.TryFindResource("PathCyanGlow");
                        break;
                    case LedColourType.Magenta:
                        brush = Application.Current.TryFindResource("PathMagentaGlow");
                        break;
                    case LedColourType.Yellow:
                        brush = Application.Current.TryFindResource("PathYellowGlow");
                        break;
                    case LedColourType.Orange:
                        brush = Application.Current.TryFindResource("PathOrangeGlow");
                        break;
                    case LedColourType.Purple:
                        brush = Application.Current.TryFindResource("PathPurpleGlow");
                        break;
                    case LedColourType.LightGreen:
                        brush = Application.Current.TryFindResource("PathLightGreenGlow");
                        break;
                    case LedColourType.Pink:
                        brush = Application.Current.TryFindResource("PathPinkGlow");
                        break;
                    case LedColourType.LightBlue:
                        brush = Application.Current.TryFindResource("PathLightBlueGlow");
                        break;
                }

                // A missing resource key and an unmapped colour both end here with null, so a
                // broken theme shows up in the trace log instead of as an exception during
                // binding.
                if (brush != null)
                {
                    return brush;
                }
            }

            // Failed to convert value
            global::GUIUtils.TraceLog.Source.TraceEvent(TraceEventType.Error, 0, "PathGlowColorConverter: Cannot convert value to a brush.");
            // Returning UnsetValue lets the binding fall back to the target's FallbackValue or
            // default instead of applying a null brush.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts an <see cref="Brush"/> back in to an <see cref="LedColourType"/> (is not supported)
        /// </summary>
        /// <param name="value">Value input (Brush)</param>
        /// <param name="targetType">Type to convert to (LedColourType)</param>
        /// <param name="parameter">Optional data (unused)</param>
        /// <param name="culture">Culture context information (unused)</param>
        /// <returns>Colour value</returns>
        /// <remarks>This function always returns Unset</remarks>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Give visual feedback that value conversion has fail
            global::GUIUtils.TraceLog.Source.TraceEvent(TraceEventType.Error, 0, "PathGlowColorConverter: ConvertBack not supported");
            // The glow is display-only, so a two-way binding on this converter never writes a
            // value back to the source.
            return DependencyProperty.UnsetValue;
        }
    } // End class PathGlowColorConverter
} // End namespace PRIRORA
