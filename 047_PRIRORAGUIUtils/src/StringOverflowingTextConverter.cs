using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;
using System.Diagnostics;
using System.Windows.Media;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Strings;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converts an incoming string parameter to either the same string or an abbreviated string, depending on the space available on a control (e.g. textblock)
    /// Params to this MultiConvertr are the actual control (as a DependencyObject) and a string (the text within to display)
    /// The control must have it's trim mode set to none beforehand, otherwise we can't measure the length of the text.
    /// </summary>
    public sealed class StringOverflowingTextConverter : IMultiValueConverter
    {
        public StringOverflowingTextConverter()
        {
        }

        //public static final instance
        private static readonly StringOverflowingTextConverter s_instance = new StringOverflowingTextConverter();
        public static StringOverflowingTextConverter Instance { get { return s_instance; } }

        #region IMultiValueConverter Members

        /// <summary>
        /// Returns the text unchanged, or shortened until it fits the width of the given control,
        /// with the control type named in the parameter.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            //two parameters- a textblock (1st) and a string (2nd)
            if (values.Length != 2)
            {
                AssistantSite.windowID.TraceEvent( TraceEventType.Error, 0, "StringOverflowingTextConverter: incorrect number of input values");            
                return DependencyProperty.UnsetValue;
            }

            var start = values[1] as string;
            var constParam = parameter as string;
            OverflowTextFrameworkControl control;

            // With no parameter, an unparsable control name or empty text, the text is passed
            // through unchanged.
            if (constParam != null && !String.IsNullOrEmpty(constParam) && !String.IsNullOrEmpty(start) && Enum.TryParse(constParam, out control))
            {
                switch (control)
                {
                    case OverflowTextFrameworkControl.TextBlock:
                    {
                        var asTb = values[0] as TextBlock;
                        // Trimming is switched off on the TextBlock itself as a side effect,
                        // because the control's own ellipsis would hide the overflow being
                        // measured.
                        asTb.TextTrimming = TextTrimming.None;
                        // An unset Width is NaN, so the laid-out ActualWidth is used; before
                        // layout that is 0 and the text gets shortened as far as it can go.
                        return FitTextToWidth(start, Double.IsNaN(asTb.Width) ? asTb.ActualWidth : asTb.Width, asTb.FontFamily, asTb.FontStyle, asTb.FontWeight, asTb.FontStretch, asTb.FontSize);
                    }
                    case OverflowTextFrameworkControl.TextBox:
                    {
                        var asTb = values[0] as TextBox;
                        return FitTextToWidth(start, Double.IsNaN(asTb.Width) ? asTb.ActualWidth : asTb.Width, asTb.FontFamily, asTb.FontStyle, asTb.FontWeight, asTb.FontStretch, asTb.FontSize);
                    }
                    default:
                        return start;
                }
            }

            return start;
        }

        /// <summary>
        /// Tries in turn: the full text, then word abbreviation, then removing vowels, and repeats
        /// until the measured width fits.
        /// </summary>
        static private string FitTextToWidth(string text, double availableWidth, FontFamily fontFamily, FontStyle fontStyle,
            FontWeight fontWeight, FontStretch fontStretch, double fontSize)
        {
            string abbrev;

            while(true)
            {
                // Measured at pixels-per-dip 1 with the current culture; the brush does not affect
                // width.
                FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                               new Typeface(fontFamily, fontStyle, fontWeight, fontStretch), fontSize, Brushes.Black, new NumberSubstitution(), 1);
                                              
                //can we fit the text within the specified control width?
                if (formattedText.Width <= availableWidth)
                    return text;
                
                //else - abbreviate em
                abbrev = text;
                // A single character that still does not fit is returned as is, so the result can
                // overflow.
                if(text.Length <= 1)
                    break;

                //try abbreviating
                string abbreviatedResult;
                // A successful abbreviation restarts the whole fit on the shorter text, recursing
                // rather than looping.
                if(abbrev.AbbreviateWords(out abbreviatedResult, PRIRORA.UtilsLib.Strings.AbbreviationInvariantCaseEquivalent.UpperLower))
                    return FitTextToWidth(abbreviatedResult, availableWidth, fontFamily, fontStyle,
                                    fontWeight, fontStretch, fontSize);

                //else remove all vowels
                abbrev = text.RemoveVowels();
                // If removing vowels leaves nothing or changes nothing, the last text tried is returned even though
                // it does not fit.
                if(String.IsNullOrEmpty(abbrev) || abbrev == text)
                    break;
                // The loop ends once removing vowels or abbreviating gets the text to fit, or once
                // nothing more can be removed.
                text = abbrev;
            }

            return abbrev;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            //this is a one way converter- shouldn't really be used in bindings
            AssistantSite.windowID.TraceEvent( TraceEventType.Error, 0, "StringOverflowingTextConverter: ConvertBack not supported");                        
            return new object[]{DependencyProperty.UnsetValue};                
        }
        #endregion IMultiValueConverter Members
    }

}
