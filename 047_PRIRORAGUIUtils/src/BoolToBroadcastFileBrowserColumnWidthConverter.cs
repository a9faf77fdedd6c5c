/*
 * Computes pixel widths for a date-time column, a check-box column and a summary column from three
 * flags and a BrowserPaneType. The converter parameter names the column wanted. The three standard
 * widths are set through properties before use. The check-box column shows only while speaking,
 * and the other two columns shrink or grow by its width as the state changes. Every failure
 * returns DependencyProperty.UnsetValue, and all but the all-unset case are logged.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using GUIUtils;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils
{
    public class BoolToBroadcastFileBrowserColumnWidthConverter : IMultiValueConverter
    {
        /// <summary>
        /// Only the Value of each standard width is read, so a Star or Auto unit is dropped and
        /// every result is a pixel length.
        /// </summary>
        private GridLength _dateTimeColumnStdWidth;
        private GridLength _checkBoxColumnStdWidth;
        private GridLength _summaryColumnStdWidth;
        private const string DateTimeColumnString = "DateTimeColumn";
        private const string CheckBoxColumnString = "CheckBoxColumn";
        private const string SummaryColumnString = "SummaryColumn";

        public GridLength DateTimeColumnStdWidth
        {
            get { return _dateTimeColumnStdWidth; }
            set { _dateTimeColumnStdWidth = value; }
        }

        public GridLength CheckBoxColumnStdWidth
        {
            get { return _checkBoxColumnStdWidth; }
            set { _checkBoxColumnStdWidth = value; }
        }

        public GridLength SummaryColumnStdWidth
        {
            get { return _summaryColumnStdWidth; }
            set { _summaryColumnStdWidth = value; }
        }

        #region Overrides of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Values beyond the fourth are ignored. Fewer than four is logged as an error.
            if (values.Length < 4)
            {
                AssistantSite.TraceSource.TraceEvent(TraceEventType.Error, 0,
                                                         "BoolToBroadcastFileBrowserColumnWidthConverter: There should be 4 value inputs to this converter");
                return DependencyProperty.UnsetValue;
            }

            // Expected order is speaking, listening, listening to presentation video, then the
            // pane type.
            if (values[0] is bool && values[1] is bool && values[2] is bool && values[3] is BrowserPaneType)
            {
                bool isSpeaking = (bool)values[0];
                bool isListening = (bool)values[1];
                bool isListeningToPresentationVideo = (bool)values[2];
                BrowserPaneType typeOfPane = (BrowserPaneType) values[3];

                if (parameter is string)
                {
                    switch ((string)parameter)
                    {
                        case DateTimeColumnString:
                            {
                                // With standard widths 150 and 30, listening gives 0. Otherwise
                                // speaking or a recorded-broadcasts pane gives 120, and anything
                                // else keeps 150. Listening wins over speaking.
                                double width = DateTimeColumnStdWidth.Value;

                                if (isListening)
                                {
                                    width = 0;
                                }
                                else if (isSpeaking || typeOfPane == BrowserPaneType.RecordedBroadcasts)
                                {
                                    width = DateTimeColumnStdWidth.Value - CheckBoxColumnStdWidth.Value;
                                }

                                return new GridLength(width);
                            }
                        case CheckBoxColumnString:
                            {
                                double width;
                                // The check-box column takes its standard width only while
                                // speaking, and every other state collapses it to 0.
                                if (isSpeaking)
                                {
                                    width = CheckBoxColumnStdWidth.Value;
                                }
                                else
                                {
                                    width = 0;
                                }

                                return new GridLength(width);
                            }
                        case SummaryColumnString:
                            {
                                double width = SummaryColumnStdWidth.Value;
                                // With standard widths 200 and 30, listening to something other
                                // than presentation video widens the summary to 230. Otherwise it
                                // stays at 200.
                                if (isListening && !isListeningToPresentationVideo)
                                {
                                    width = SummaryColumnStdWidth.Value + CheckBoxColumnStdWidth.Value;
                                }

                                return new GridLength(width);
                            }
                        default:
                            break;
                    }
                }

                // Reached both for a non-string parameter and for a string that matches none of
                // the three column names.
                AssistantSite.TraceSource.TraceEvent(TraceEventType.Error, 0, string.Format("BoolToBroadcastFileBrowserColumnWidthConverter.Convert: Cannot convert non-string value to GridLength. value is {0}", parameter));
                return DependencyProperty.UnsetValue;
            }
            else if (values.All(value => value == DependencyProperty.UnsetValue))
            {
                // When every input is unset, the result is unset with no log entry.
                return DependencyProperty.UnsetValue;
            }
            else
            {
                // Any other mix of input types is logged before giving up.
                AssistantSite.TraceSource.TraceEvent(TraceEventType.Error, 0, string.Format("BoolToBroadcastFileBrowserColumnWidthConverter.Convert: Cannot convert the values array to GridLength. Values array is {0}", values));
                return DependencyProperty.UnsetValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Widths cannot be mapped back to flags, so this only logs and returns unset entries.
            AssistantSite.TraceSource.TraceEvent(TraceEventType.Error, 0,
                                                     "BoolToBroadcastFileBrowserColumnWidthConverter: ConvertBack not supported");
            return new object[] {DependencyProperty.UnsetValue, DependencyProperty.UnsetValue};
        }

        #endregion
    }
}
