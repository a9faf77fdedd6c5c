/*
 * Picks one of two application brushes for a bool: the resource LedGreenBackgroundBrush for true
 * and LedBackgroundBrush for false. Both brushes are looked up once, when the type is first used,
 * and every instance shares them. Non-bool input is logged through GuiTrace and yields UnsetValue.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace PRIRORA.GUIUtils
{
    public sealed class PrePostStateToBrushConverter : IValueConverter
    {
        // Singleton 
        private static readonly PrePostStateToBrushConverter s_instance;
        private static readonly SolidColorBrush s_onBrush;
        private static readonly SolidColorBrush s_offBrush;

        /// <summary>
        /// The static constructor reads Application.Current, so the type must first be used after
        /// the WPF application object exists. TryFindResource gives null for a missing key, and
        /// that null is then returned as the brush. Later replacement of these resources is not
        /// picked up.
        /// </summary>
        static PrePostStateToBrushConverter()
        {
            s_instance = new PrePostStateToBrushConverter();
            s_onBrush = (SolidColorBrush)Application.Current.TryFindResource("LedGreenBackgroundBrush");
            s_offBrush = (SolidColorBrush)Application.Current.TryFindResource("LedBackgroundBrush");
        }
        public PrePostStateToBrushConverter() { }
        public static PrePostStateToBrushConverter Instance
        {
            get
            {
                return s_instance;
            }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                return !((bool)value) ? s_offBrush : s_onBrush;
            }

            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "PrePostStateToBrushConverter: Cannot convert a non-bool value");
            return DependencyProperty.UnsetValue;
        }//Convert

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "PrePostStateToBrushConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }//ConvertBack

        #endregion
    }//PrePostStateToBrushConverter
}//PRIRORA.GUIUtils
