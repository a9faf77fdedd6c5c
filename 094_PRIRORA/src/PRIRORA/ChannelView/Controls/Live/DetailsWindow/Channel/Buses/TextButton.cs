/*
 * Keeps a text label drawn into a DrawingVisual cache for a bitmap button, using two brushes
 * looked up once from application resources. The static constructor resolves the brushes. After
 * that, each instance redraws the cache when its Text changes or its render size changes. Both
 * paths use the same redraw method, which rebuilds the formatted text from the current Text and
 * TextFontSize before drawing. The drawing position depends on ActualWidth, so the text only lands
 * where expected once a redraw has run after layout.
 */
using System.Windows;
using System.Windows.Media;
using Options;
using PRIRORA.GUIUtils.Text;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Live.DetailsWindow.Channel.Buses
{
    public class TextButton : BitmapButton
    {
        #region Private Members

        /// <summary>
        /// Resolved once for all instances in the static constructor; it stays null if the resource
        /// exists but is not a Brush.
        /// </summary>
        protected static readonly Brush s_lightTextBrush;
        /// <summary>
        /// Every text build in this class uses this brush, both in the constructor and in each
        /// redraw.
        /// </summary>
        protected static readonly Brush s_darkTextBrush;
        private         FormattedText m_formattedText = null;

        #endregion // Private Members

        #region Dependency Properties
        public static readonly DependencyProperty TextProperty =
                DependencyProperty.Register("Text", typeof(string), typeof(TextButton)
                                        , new PropertyMetadata("", TextPropertyChangedCallback));
        /// <summary>
        /// Registered under the name TextFontSize with a default of 0.0 and no change callback, so
        /// setting it alone does not redraw; the new size is picked up at the next Text or render
        /// size change.
        /// </summary>
        public static readonly DependencyProperty TTextFontSizeontSizeProperty =
                DependencyProperty.Register("TextFontSize", typeof(double), typeof(TextButton)
                    , new PropertyMetadata(0.0));

        #endregion // Dependency Properties

        #region Constructors
        /// <summary>
        /// Runs once before the first TextButton is created, so Application.Current must already
        /// exist and hold both keys; FindResource throws when a key is missing, while a found
        /// resource that is not a Brush leaves the field null and trips the matching assert.
        /// </summary>
        static TextButton()
        {
            

            s_lightTextBrush = Application.Current.FindResource("LightTextBrush") as Brush;
            s_darkTextBrush = Application.Current.FindResource("DarkTextBrush") as Brush;
            PriroraAssert.Assert(s_lightTextBrush != null, "Failed to find the Light text brush for BusSelectorButton");
            PriroraAssert.Assert(s_darkTextBrush != null, "Failed to find the Dark text brush for BusSelectorButton");

         }

          /// <summary>
          /// Each redraw replaces the whole content of this visual, because RenderOpen discards
          /// what it held before.
          /// </summary>
          private DrawingVisual m_colorCache = new DrawingVisual();

        public TextButton()
        {
            // With a zero margin the text starts exactly at the horizontal midpoint and at the top
            // edge.
            NameTextContentMargin = new Thickness(0,0,0,0);

            // The formatted text is built here from the Text and TextFontSize values current
            // at construction, in the dark brush; each redraw rebuilds it from the current values.
            m_formattedText = FormattedTextUtils.MakeFormattedTextWithDefaults(this,                                                                              Text
                                                                             , s_darkTextBrush                                                                              , TextFontSize);
        }
        #endregion // Constructors

        #region Public Methods
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }

            set
            {
                SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// Each Text change redraws the cache, drawing with formatted text rebuilt from the
        /// current Text.
        /// </summary>
        private static void TextPropertyChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var button = (TextButton)o;
            // The new value is not taken from the event args; the redraw reads it back through the
            // Text property.
            button.JoinToolbar();
           
        }

        public double TextFontSize
        {
            get
            {
                return (double)GetValue(TTextFontSizeontSizeProperty);
            }

            set
            {
                SetValue(TTextFontSizeontSizeProperty, value);
            }
        }

        private Thickness m_nameTextContentMargin;

        /// <summary>
        /// This is a plain CLR property, not a dependency property, so changing it does not redraw;
        /// it only takes effect at the next Text or render size change.
        /// </summary>
        public Thickness NameTextContentMargin
        {
            get { return m_nameTextContentMargin; }
            set { m_nameTextContentMargin = value; }
        }

        protected override void OnRenderSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            base.OnRenderSizeChanged(sender, sizeChangedEventArgs);
            // The redraw runs after the base handling, so the midpoint position uses the new
            // ActualWidth.
            JoinToolbar();
        }

        /// <summary>
        /// Rebuilds the formatted text and re-renders the cache; a null, empty or whitespace-only
        /// Text leaves the cache empty, since opening the context has already cleared it.
        /// </summary>
        private void JoinToolbar()
        {
            m_formattedText = FormattedTextUtils.MakeFormattedTextWithDefaults(this, Text, s_darkTextBrush, TextFontSize);
            using (DrawingContext d = m_colorCache.RenderOpen())
            {
                if (!string.IsNullOrWhiteSpace(m_formattedText.Text))
                {
                    // The text's left edge starts at the horizontal midpoint shifted by the left
                    // margin, and its top sits at the top margin; e.g. ActualWidth 120 with a zero
                    // margin gives (60, 0).
                    Point startPoint = new Point(ActualWidth / 2 + NameTextContentMargin.Left, NameTextContentMargin.Top);
                    d.DrawText(m_formattedText, startPoint);
                }
            }
        }
    }
        #endregion
}
