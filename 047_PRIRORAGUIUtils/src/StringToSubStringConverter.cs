/*
 * Cuts out the part of a string between a start marker and an end marker, both set as properties
 * on the converter. Because each use configures its own object, there is no shared Instance.
 * Non-string input is logged through GuiTrace and gives UnsetValue.
 */
using GUIUtils;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    public class StringToSubStringConverter : IValueConverter
    {
        /// <summary>
        /// The markers are per-instance state. Both need values before Convert runs, since IndexOf
        /// throws on a null marker.
        /// </summary>
        private string m_endSplitString;
        private string m_startSplitString;

        public StringToSubStringConverter() { }

        public string EndSplitString
        {
            get { return m_endSplitString; }
            set { m_endSplitString = value; }
        }

        public string StartSplitString
        {
            get { return m_startSplitString; }
            set { m_startSplitString = value; }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text)
            {
                // When the start marker is missing, IndexOf gives -1, so the cut begins at 0.
                var startIndex = text.IndexOf(StartSplitString);
                var startSplitStringInt = startIndex < 0 ? 0 : startIndex + StartSplitString.Length;
                // The end marker is searched from the start of the text, not after the start
                // marker. For example, with "[" and "]", "ab[cd]ef" gives start 3 and end 5, so
                // the result is "cd"; a missing end marker gives -1, and the whole text is
                // returned.
                var endSplitStringInt = text.IndexOf(EndSplitString);
                if (startSplitStringInt >= endSplitStringInt)
                {
                    return text;
                }
                return text.Substring(startSplitStringInt, endSplitStringInt - startSplitStringInt);
            }

            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, $"StringToSubStringConverter.Convert: Cannot convert non-string value. value is {value}");
            return DependencyProperty.UnsetValue;
        }//Convert

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GuiTrace.Log.TraceEvent(TraceEventType.Error, 0, "StringToSubStringConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }//ConvertBack

        #endregion
    }//StringToSubStringConverter
}
