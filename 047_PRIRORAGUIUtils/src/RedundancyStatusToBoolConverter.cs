/*
 * Converts between a RedundancyStatus and a bool in both directions, using the IsActive extension
 * for Convert and the ToRedundancyStatus extension on bool for ConvertBack. It exposes one shared
 * instance through Instance. Null and wrong-type input are logged through GuiTrace with separate
 * messages and yield UnsetValue.
 */
using GUIUtils;
using PRIRORA.NetworkTypes.Redundancy;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    #region RedundancyStatusToBoolConverter Class
    public class RedundancyStatusToBoolConverter : IValueConverter
    {
        /// <summary>
        /// The converter holds no state, so extra instances made through this constructor behave
        /// the same as Instance.
        /// </summary>
        public RedundancyStatusToBoolConverter() { }

        #region Instance
        private static readonly RedundancyStatusToBoolConverter s_instance = new RedundancyStatusToBoolConverter();
        /// <summary>
        /// Singleton instance
        /// </summary>
        public static RedundancyStatusToBoolConverter Instance
        {
            get
            {
                return s_instance;
            }
        }//Instance
        #endregion

        #region Methods
        #region Convert
        /// <summary>
        /// Converts from RedundancyStatus to a bool
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null is tested first so that its log message differs from the one for a value of the
            // wrong type.
            if (value is null)
            {
                GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "RedundancyStatusToBoolConverter.Convert: value must be non-null");
                return DependencyProperty.UnsetValue;
            }

            if (value is NetworkTypes.Redundancy.RedundancyStatus)
            {
                // IsActive alone decides what counts as true, and this method adds no mapping of
                // its own. Whether a round trip through ToRedundancyStatus gives back the same
                // status depends on those two extensions.
                return ((NetworkTypes.Redundancy.RedundancyStatus)value).IsActive();
            }

            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "RedundancyStatusToBoolConverter.Convert: Unsupported target type");
            return DependencyProperty.UnsetValue;
        }
        #endregion//Convert

        #region ConvertBack
        /// <summary>
        /// Converts from a bool to a RedundancyStatus
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
            {
                GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "RedundancyStatusToBoolConverter.ConvertBack: value must be non-null");
                return DependencyProperty.UnsetValue;
            }

            // Only a boxed bool is accepted; a string such as "True" is logged and rejected rather
            // than parsed.
            if (value is bool)
            {
                return ((bool)value).ToRedundancyStatus();
            }

            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "RedundancyStatusToBoolConverter.ConvertBack: Cannot convert back value");
            return DependencyProperty.UnsetValue;
        }
        #endregion//ConvertBack
        #endregion//Methods
    }//RedundancyStatusToBoolConverter
    #endregion
}
