/*
 * Hosts a Fader control from its template and carries the styles, orientation and scale settings
 * that the template can use, all as dependency properties with no change callbacks. The only logic
 * runs in OnApplyTemplate: it finds the part named PART_Fader and, on each of its
 * NullMarkPositionChanged events, copies the fader's NullMarkPosition into this view's read-only
 * NullMarkPosition, so bindings outside the template can follow the mark. Until the first such
 * event, or when the template has no Fader part, NullMarkPosition keeps its default of 0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for FaderView.xaml.
    /// </summary>    
    [StyleTypedProperty(
        Property = nameof(FaderStyle),
        StyleTargetType = typeof(PRIRORA.WpfCustomControls.Fader))]
    [StyleTypedProperty(
        Property = nameof(LabelsStyle),
        StyleTargetType = typeof(FaderLabelsView))]
    public class FaderView : ContentControl
    {
        public FaderView()
        {
        }

        #region FaderStyle Property

        /// <summary>
        /// The default is the application's PriroraFader style as found when the type is first used; it
        /// is null if no application or resource exists at that time.
        /// </summary>
        public static readonly DependencyProperty FaderStyleProperty =
            DependencyProperty.Register(
            nameof(FaderStyle),
            typeof(Style),
            typeof(FaderView),
            new PropertyMetadata(Application.Current?.TryFindResource(typeof(PRIRORA.WpfCustomControls.Fader))));

        public Style FaderStyle
        {
            get { return (Style)GetValue(FaderStyleProperty); }
            set { SetValue(FaderStyleProperty, value); }
        }

        #endregion //FaderStyle Property

        #region NullMarkPosition Property

        /// <summary>
        /// The key is internal, so code in this assembly can set NullMarkPosition through SetValue
        /// with this key, while outside code can only read it; the default is 0.
        /// </summary>
        internal static readonly DependencyPropertyKey NullMarkPositionKey =
            DependencyProperty.RegisterReadOnly("NullMarkPosition", typeof(double), typeof(FaderView),
            new PropertyMetadata(0d));

        /// <summary>
        /// Public identifier for GetValue and bindings; calling SetValue with it throws, because
        /// the property was registered read-only.
        /// </summary>
        public static readonly DependencyProperty NullMarkPositionProperty = NullMarkPositionKey.DependencyProperty;


        public double NullMarkPosition
        {
            get { return (double)GetValue(NullMarkPositionProperty); }
            // The private setter writes through the key; the handler wired in OnApplyTemplate is
            // its only caller here.
            private set { SetValue(NullMarkPositionKey, value); }
        }
        #endregion //NullMarkPosition Property

        #region NullMarkStyle Property
        /// <summary>
        /// NullMarkStyle, VerticalNullMarkStyle and HorizontalNullMarkStyle all default to null,
        /// and this class does not pick between them by Orientation, so any such choice has to come
        /// from the template.
        /// </summary>
        public static readonly DependencyProperty NullMarkStyleProperty =
            DependencyProperty.Register(
            nameof(NullMarkStyle),
            typeof(Style),
            typeof(FaderView),
            new PropertyMetadata(null));

        public Style NullMarkStyle
        {
            get { return (Style)GetValue(NullMarkStyleProperty); }
            set { SetValue(NullMarkStyleProperty, value); }
        }
        #endregion //NullMarkStyle Property

        #region VerticalNullMarkStyle Property
        public static readonly DependencyProperty VerticalNullMarkStyleProperty =
            DependencyProperty.Register(
            nameof(VerticalNullMarkStyle),
            typeof(Style),
            typeof(FaderView),
            new PropertyMetadata(null));

        public Style VerticalNullMarkStyle
        {
            get { return (Style)GetValue(VerticalNullMarkStyleProperty); }
            set { SetValue(VerticalNullMarkStyleProperty, value); }
        }
        #endregion //VerticalNullMarkStyle Property

        #region HorizontalNullMarkStyle Property
        public static readonly DependencyProperty HorizontalNullMarkStyleProperty =
            DependencyProperty.Register(
            nameof(HorizontalNullMarkStyle),
            typeof(Style),
            typeof(FaderView),
            new PropertyMetadata(null));

        public Style HorizontalNullMarkStyle
        {
            get { return (Style)GetValue(HorizontalNullMarkStyleProperty); }
            set { SetValue(HorizontalNullMarkStyleProperty, value); }
        }
        #endregion //HorizontalNullMarkStyle Property

        #region Orientation Property

        /// <summary>
        /// Defaults to Vertical; any Orientation value is accepted without validation.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
            nameof(Orientation),
            typeof(Orientation),
            typeof(FaderView),
            new PropertyMetadata(Orientation.Vertical));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        #endregion //Orientation Property
        #region LabelsStyle Property

        /// <summary>
        /// Null by default; the class attribute tells designers that this style targets
        /// FaderLabelsView.
        /// </summary>
        public static readonly DependencyProperty LabelsStyleProperty =
            DependencyProperty.Register(
            nameof(LabelsStyle),
            typeof(Style),
            typeof(FaderView),
            new PropertyMetadata(null));

        public Style LabelsStyle
        {
            get
            {
                return (Style)GetValue(LabelsStyleProperty);
            }
            set
            {
                SetValue(LabelsStyleProperty, value);
            }
        }

        #endregion //LabelsStyle Property
        #region ScaleLabels Property

        /// <summary>
        /// The default is the empty string rather than null; the string is stored exactly as given,
        /// and this class neither parses nor validates the label syntax described below.
        /// </summary>
        public static readonly DependencyProperty ScaleLabelsProperty =
            DependencyProperty.Register(
            nameof(ScaleLabels),
            typeof(string),
            typeof(FaderView),
            new PropertyMetadata(string.Empty));

        ///<summary>
        ///Gets/sets a vertical sequence of labels separated with slash ('/') or empty space e.g. "+12/+4/0/-20"
        ///Empty labels can be omitted e.g. "+12 +4 0/-20"
        ///</summary>
        public string ScaleLabels
        {
            get
            {
                return (string)GetValue(ScaleLabelsProperty);
            }
            set
            {
                SetValue(ScaleLabelsProperty, value);
            }
        }

        #endregion //ScaleLabels Property
        #region ScaleForegroundProperty

        /// <summary>
        /// Null by default, so no brush is supplied here unless one is set.
        /// </summary>
        public static readonly DependencyProperty ScaleForegroundProperty =
            DependencyProperty.Register(
            nameof(ScaleForeground),
            typeof(Brush),
            typeof(FaderView),
            new PropertyMetadata(null));

        ///<summary>
        ///Gets/sets brush used to paint scale labels
        ///</summary>
        public Brush ScaleForeground
        {
            get
            {
                return (Brush)GetValue(ScaleForegroundProperty);
            }
            set
            {
                SetValue(ScaleForegroundProperty, value);
            }
        }

        #endregion //ScaleForegroundProperty
        #region ScaleMarginProperty

        /// <summary>
        /// The default is a zero Thickness, meaning no space on any side.
        /// </summary>
        public static readonly DependencyProperty ScaleMarginProperty =
            DependencyProperty.Register(
            nameof(ScaleMargin),
            typeof(Thickness),
            typeof(FaderView),
            new PropertyMetadata(new Thickness()));

        ///<summary>
        ///Gets/sets an amount of space between a border of scale panel and labels
        ///</summary>
        public Thickness ScaleMargin
        {
            get
            {
                return (Thickness)GetValue(ScaleMarginProperty);
            }
            set
            {
                SetValue(ScaleMarginProperty, value);
            }
        }

        #endregion //ScaleMarginProperty

        #region Events

        /// <summary>
        /// Runs whenever a template is applied, so a replaced template gets its own Fader wired up.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PRIRORA.WpfCustomControls.Fader faderEx;
            // GetTemplateChild returns null when the template has no element named PART_Fader, and
            // the as cast yields null when that element is not a Fader; in both cases nothing is
            // wired and NullMarkPosition is left as it was.
            if ((faderEx = GetTemplateChild("PART_Fader") as PRIRORA.WpfCustomControls.Fader) != null)
            {
                // The handler reads the value from the captured faderEx, not from the event
                // arguments, and nothing is copied at wiring time: a fader whose mark already sits
                // at 0.5 still shows 0 here until it raises NullMarkPositionChanged.
                faderEx.NullMarkPositionChanged += (sender, e) => { NullMarkPosition = faderEx.NullMarkPosition; };
            }
        }

        #endregion //Events
    }
}
