namespace PRIRORA.GUIUtils
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using DisplayUtils.Routing;
    using NetworkTypes;

    /// <summary>
    /// Converter class for changing the host route colours
    /// </summary>
    public sealed class RoutingDomainFlagsColourConverter : IValueConverter
    {
        /// <summary>
        /// Singleton instance for the converter
        /// </summary>
        private static readonly RoutingDomainFlagsColourConverter s_instance = new RoutingDomainFlagsColourConverter();

        /// <summary>
        /// Gets a <see cref="RoutingDomainFlagsColourConverter"/> instance
        /// </summary>
        /// <value>Singleton object reference</value>
        public static RoutingDomainFlagsColourConverter Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Converts a <see cref="RoutingDomainFlags"/> to specific <see cref="LedColourType"/> or <see cref="Brush"/>
        /// </summary>
        /// <param name="value"><see cref="RoutingDomainFlags"/> value input</param>
        /// <param name="targetType">Type to convert to <see cref="LedColourType"/> or <see cref="Brush"/></param>
        /// <param name="parameter">Optional data (unused)</param>
        /// <param name="culture">Culture context information (unused)</param>
        /// <returns>Colour for a host route</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            LedColourType colourValue;

            // A null value is not an error: it yields NoColour, which still goes through the
            // target type check below, so a deleted flags object shows as uncoloured rather than
            // failing the binding.
            if (value == null)
            {
                // If the flags has been deleted colour to "NoColour"
                colourValue = LedColourType.NoColour;
            }
            else
            {
                if (!(value is RoutingDomainFlags))
                {
                    global::GUIUtils.TraceLog.Source.TraceEvent(TraceEventType.Error, 0, "RoutingDomainFlagsColourConverter: Unsupported value type");
                    return DependencyProperty.UnsetValue;
                }

                RoutingDomainFlags domainFlags = (RoutingDomainFlags)value;

                // Video does not choose a branch by itself; it only picks the second colour in
                // each pair, for example Analog alone gives Red and Analog with Video gives Green.
                bool isVideoDevice = ProcessDevice(domainFlags, RoutingDomainFlags.Video);

                // The order of these tests sets priority when several flags are set together.
                // Analog with Digital is red, because Analog is tested first, and Audio with Word
                // beats Digital. Reordering the branches changes the colours shown for such
                // combinations.
                if (ProcessDevice(domainFlags, RoutingDomainFlags.Analog))
                {
                    colourValue = isVideoDevice ? LedColourType.Green : LedColourType.Red;
                }
                else if (ProcessDevice(domainFlags, RoutingDomainFlags.Audio) && ProcessDevice(domainFlags, RoutingDomainFlags.Word))
                {
                    colourValue = isVideoDevice ? LedColourType.Orange : LedColourType.Yellow;
                }
                else if (ProcessDevice(domainFlags, RoutingDomainFlags.Digital))
                {
                    colourValue = isVideoDevice ? LedColourType.LightGreen : LedColourType.Pink;
                }
                else if (ProcessDevice(domainFlags, RoutingDomainFlags.MadiLoop) && ProcessDevice(domainFlags, RoutingDomainFlags.Word))
                {
                    colourValue = isVideoDevice ? LedColourType.Orange : LedColourType.Yellow;
                }
                else if (ProcessDevice(domainFlags, RoutingDomainFlags.Dio))
                {
                    colourValue = isVideoDevice ? LedColourType.Blue : LedColourType.LightBlue;
                }
                else
                {
                    // With no recognised signal flag the route is Black, but with Video it is
                    // NoColour. The glow converter draws both of these with the same plain glow.
                    colourValue = isVideoDevice ? LedColourType.NoColour : LedColourType.Black;
                }
            }

            // Check if we are being asked to convert up or down
            if (targetType == typeof(LedColourType))
            {
                return colourValue;
            }
            else if (targetType == typeof(Brush))
            {
                // The "SATURATED" parameter is passed through to ColorConverter, which decides the
                // brush for that colour code.
                return ColorConverter.Instance.Convert(colourValue, targetType, "SATURATED", null);
            }

            global::GUIUtils.TraceLog.Source.TraceEvent(TraceEventType.Error, 0, "RoutingDomainFlagsColourConverter: Cannot convert value");
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts a colour back to a <see cref="RoutingDomainFlags"/> (NOT SUPPORTED)
        /// </summary>
        /// <param name="value">Value to convert (<see cref="LedColourType"/> or <see cref="Brush"/>)</param>
        /// <param name="targetType">Type to convert to <see cref="RoutingDomainFlags"/></param>
        /// <param name="parameter">Optional object (unused)</param>
        /// <param name="culture"><see cref="System.Globalization.CultureInfo"/> information (unused)</param>
        /// <returns>Unset value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Give visual feedback that value conversion has fail
            global::GUIUtils.TraceLog.Source.TraceEvent(TraceEventType.Error, 0, "RoutingDomainFlagsColourConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Tests a <see cref="RoutingDomainFlags"/> to see if its corresponding <see cref="RoutingDomainFlags"/> type is set
        /// </summary>
        /// <param name="domainFlags">RoutingDomainFlags to test</param>
        /// <param name="optionsPosition">Options object to test with</param>
        /// <returns>True if set; false if not</returns>
        private static bool ProcessDevice(RoutingDomainFlags domainFlags, RoutingDomainFlags optionsPosition)
        {
            // Every bit in optionsPosition must be set, so a mask of several flags needs all of
            // them. A zero mask is always true.
            return (domainFlags & optionsPosition) == optionsPosition;
        }
    } // End class RoutingDomainFlagsColourConverter
} // End namespace PRIRORA
