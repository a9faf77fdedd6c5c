using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals
{
    /// <summary>
    /// This object draws an indicator with two stated - either 'on' or 'off'
    /// 
    /// The visual rendered by this object has the following elements:   
    ///   - text using the on (or off) text colour 
    ///   - background using the on (or off) background colour
    /// 
    /// </summary>
    public class OnOffIndicatorRenderer : Control, IHandlesOnOffIndicatorUpdates
    {
        // constants
        private const double DefaultFontSize = 6.0;

        // colour definitions
        private static readonly System.Windows.Media.Brush DefaultColour = System.Windows.Media.Brushes.Cyan;
        
        // state variables
        private bool m_currentlyOn;

        /// <summary>
        /// The size is kept separately and is also pushed to RenderSize. Drawing uses this field,
        /// not the layout size.
        /// </summary>
        private Size m_renderSize;
        private string m_onText;
        private string m_offText;
        /// <summary>
        /// Cyan is the fallback for every brush until real ones are given, and it replaces any null
        /// that is passed in.
        /// </summary>
        private Brush m_textForeColourOn = DefaultColour;
        private Brush m_textForeColourOff = DefaultColour;
        private Brush m_backgroundColourOn = DefaultColour;
        private Brush m_backgroundColourOff = DefaultColour;
        private double m_fontSize;
        private Typeface m_textTypeFace;
        private FormattedText m_onDrawingText;
        private FormattedText m_offDrawingText;

        public OnOffIndicatorRenderer()
        {
            m_renderSize = new Size(0,0);
            m_textTypeFace = new Typeface("Arial");
            m_fontSize = DefaultFontSize;
        }

        /// <summary>
        /// update the indicator state - on or off
        /// </summary>
        /// <param name="on">true to turn indicator on, false to turn indicator off</param>
        public void UpdateIndicatorState(bool on)
        {
            // The control redraws only when the state actually changes.
            if (m_currentlyOn != on)
            {
                m_currentlyOn = on;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// set the colours to be used in the indicator
        /// </summary>
        /// <param name="onBgndBrush">Brush to fill the indicator background with when the indicator is on</param>
        /// <param name="offBgndBrush">Brush to fill the indicator background with when the indicator is off</param>
        /// <param name="onTextBrush">Brush to draw the indicator text with when the indicator is on</param>
        /// <param name="offTextBrush">Brush to draw the indicator text with when the indicator is off</param>
        public void UpdateBrushes(Brush onBgndBrush, Brush offBgndBrush, Brush onTextBrush, Brush offTextBrush)
        {
            m_backgroundColourOn = onBgndBrush ?? DefaultColour;
            m_backgroundColourOff = offBgndBrush ?? DefaultColour;
            m_textForeColourOn = onTextBrush ?? DefaultColour;
            m_textForeColourOff = offTextBrush ?? DefaultColour;

            RecreateFormattedTexts();
        }

        /// <summary>
        /// set the font to be used in the indicator
        /// </summary>
        /// <param name="family">Font Family to use for the indicator text</param>
        /// <param name="weight">Font weight to use for the indicator text</param>
        /// <param name="fontStyle">Font style to use for the indicator text</param>
        /// <param name="fontSize">Font size to use for the indicator text</param>
        public void UpdateFontParameters(FontFamily family, FontWeight weight, FontStyle fontStyle, double fontSize)
        {
            // A null family or a size of zero or less is ignored as a whole, so the previous font
            // stays in use.
            if (family != null && fontSize > 0)
            {
                m_fontSize = fontSize;
                m_textTypeFace = new Typeface(family, fontStyle, weight, FontStretches.Normal);
                RecreateFormattedTexts();
            }
        }

        /// <summary>
        /// set the width and height of the indicator
        /// </summary>
        /// <param name="width">Indicator width</param>
        /// <param name="height">Indicator height</param>
        public void UpdateRenderDimensions(double width, double height)
        {
            // A negative width or height is ignored, and the old size is kept.
            if (width >= 0 && height >= 0)
            {
                m_renderSize = new Size(width, height);
                RenderSize = m_renderSize;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// The texts to be used to indicate on or off state
        /// </summary>
        /// <param name="onText">Text to draw when the indicator is on</param>
        /// <param name="offText">Text to draw when the indicator is off</param>
        public void UpdateIndicatorText(string onText, string offText)
        {
            m_onText = onText;
            m_offText = offText;

            RecreateFormattedTexts();
        }

        private void RecreateFormattedTexts()
        {
            // recreating the FormattedText is expensive so ensure that we only do this
            // when we need to (i.e. when text colours or text is actually changed)
            m_onDrawingText = SetupDrawingText(m_onText, m_textForeColourOn);
            // Text that is null or whitespace yields null, and OnRender then draws only the
            // background for that state.
            m_offDrawingText = SetupDrawingText(m_offText, m_textForeColourOff);

            InvalidateVisual();
        }

        private FormattedText SetupDrawingText(string text, Brush textbrush)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                // The DPI of this visual is used, so the text scale follows the monitor the
                // control is on.
                var pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;

                // A fixed culture keeps the text shaping the same regardless of the user's locale.
                var formattedText = new FormattedText(text, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, m_textTypeFace, m_fontSize, textbrush, pixelsPerDip)
                {
                    TextAlignment = TextAlignment.Center
                };

                return formattedText;
            }
            return null;
        }

        /// <summary>
        /// draw all the components in the desired layout
        /// </summary>
        /// <param name="drawingContext">Drawing context object for the drawings</param> 
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The background is drawn even when there is no text, so an empty state still shows
            // its colour.
            var textBrush = m_currentlyOn ? m_textForeColourOn : m_textForeColourOff;
            var bgndBrush = m_currentlyOn ? m_backgroundColourOn : m_backgroundColourOff;
            
            drawingContext.DrawRectangle(bgndBrush, null, new Rect(new Point(0, 0), m_renderSize));
            var text = m_currentlyOn ? m_onDrawingText : m_offDrawingText;

            if (text != null)
            {
                // This sets the brush again on the cached text for each draw, which keeps it
                // consistent with the current state's brush.
                text.SetForegroundBrush(textBrush);

                // Centre alignment draws the text around the x point, so half the width centres it
                // horizontally. The y value centres it vertically using the measured text height.
                var xPos = m_renderSize.Width / 2;
                var yPos = (m_renderSize.Height - text.Height) / 2;

                drawingContext.DrawText(text, new Point(xPos, yPos));
            }
        }
    }
}
