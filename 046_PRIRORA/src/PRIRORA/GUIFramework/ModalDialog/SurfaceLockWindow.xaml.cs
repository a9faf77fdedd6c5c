/*
 * Shows a modal lock overlay that is dismissed only by a touch sequence: tapping the background
 * reveals three key buttons, and unchecking all three raises one Ok response carrying the stored
 * dialog id. Tapping the background turns the button's drop-shadow red and starts a five-second
 * timer that returns the shadow to its idle state if no key is pressed in time. The first key
 * press starts a second five-second timer that re-checks all keys and returns to Disabled. State
 * lives in m_enabled, m_colour and m_opacity, which both timers and the click handlers share on
 * the dispatcher thread.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using PRIRORA.ModalDialogLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.ModalDialog
{
    ///<summary>
    /// Lock Window.
    ///</summary>
    public partial class SurfaceLockWindow : DialogWindow, IDialog
    {
        /// <summary>
        /// Length in milliseconds of every shadow colour and opacity animation.
        /// </summary>
        private const int AnimationTransitionInterval = 500;
        /// <summary>
        /// Seconds before either reset timer fires; the same value serves the background timer and
        /// the key-sequence timer.
        /// </summary>
        private const int PadlocksTimeout = 5;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SurfaceLockWindow");
        private const double DefaultEffectOpacity = 0.5;
        /// <summary>
        /// Looked up once, when the class is first used, from application resources, so the
        /// resources must already be loaded by then.
        /// </summary>
        private static readonly Style s_smallButtonGridStyle = (Style)Application.Current.FindResource("SmallLockWindowButtonGridStyle");
        private static readonly Style s_smallLowerButtonLStyle = (Style)Application.Current.FindResource("SmallScreenLKeyButtonStyle");
        private static readonly Style s_smallLowerButtonRStyle = (Style)Application.Current.FindResource("SmallScreenRKeyButtonStyle");
        private static readonly Style s_smallTopButtonStyle = (Style)Application.Current.FindResource("SmallScreenRKeyButtonStyle");
        private static readonly Style s_largeButtonGridStyle = (Style)Application.Current.FindResource("MainLockWindowButtonGridStyle");
        private static readonly Style s_largeLowerButtonLStyle = (Style)Application.Current.FindResource("LKeyButtonStyle");
        private static readonly Style s_largeLowerButtonRStyle = (Style)Application.Current.FindResource("RKeyButtonStyle");
        private static readonly Style s_largeTopButtonStyle = (Style)Application.Current.FindResource("RKeyButtonStyle");
        /// <summary>
        /// Kept so its DataId can be returned in the Ok response once all three keys are unchecked.
        /// </summary>
        private DisplayData m_id;
        /// <summary>
        /// Starts as Disabled, the enum's zero value, so the first background tap always runs the
        /// red-shadow branch.
        /// </summary>
        private EnableState m_enabled;
        private static readonly Color m_blockedColour = Colors.Red;
        /// <summary>
        /// Current shadow colour and opacity, set by CreateBorderEffect and by each animation; both
        /// stay zero-valued if that method never runs.
        /// </summary>
        private Color m_colour;
        private static readonly Color m_unblockedColour = Colors.White;
        private double m_opacity;

        public SurfaceLockWindow(DisplayData displayData, 
            bool isSmallWindow, 
            bool noLogoOrButtons = false)
        {
            InitializeComponent();
            // The main window becomes the owner, so the overlay closes whenever the main window is
            // hidden (see OwnerOnIsVisibleChanged).
            Owner = Application.Current.MainWindow;
            if (Owner != null)
            {
                Owner.IsVisibleChanged += OwnerOnIsVisibleChanged;
            }
            UpdateDialog(displayData);
            if (!noLogoOrButtons)
            {
                // The effect must exist before any ChangeButtonColour call, since every animation
                // targets it.
                CreateBorderEffect();
                ApplyStyles(isSmallWindow);
            }
            else
            {
                // With no logo or buttons, the background grid is collapsed and neither the effect
                // nor the styles are set.
                MainBackgroundGrid.Visibility = Visibility.Collapsed;
            }
        }

        ///<summary>Callback from user response</summary>
        public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;
  
        ///<summary>Update dialog content</summary>
        ///<param name="data"> Data for Dialog update</param>
        public void UpdateDialog(DisplayData data)
        {
            try
            {
                // Only stores the data; nothing visible is refreshed.
                m_id = data;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Update threw: {0}", e);
            }
        }

        ///<summary>Show Dialog in a modal fashion</summary>
        public new bool? OpenDialog()
        {
            try
            {
                // Blocks until the window closes; if showing throws, the error is traced and null
                // is returned instead.
                return ShowDialog();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ShowWindow threw: {0}", e);
            }
            return null;
        }

        ///<summary>Close dialog</summary>
        public new void CloseDialog()
        {
            Close();
        }

        ///<summary>Is true if dialog currently showing</summary>
        public bool DialogShowing =>IsVisible;

        private void OwnerOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Handler is attached only when an owner exists, so Owner is non-null here.
            if (!Owner.IsVisible)
            {
                CloseDialog();
            }
        }

        private void OnButtonResponse(DialogResponseData response)
        {
            try
            {
                // Subscriber exceptions are traced rather than propagated, so a failing handler
                // cannot break the click path.
                ResponseCallback?.Invoke(this, new DialogResponseDataEventArgs(response));
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OnButtonResponse threw: {0}", e);
            }
        }

        private void m_screenBackgroundButton_OnClickOrTouch(object sender, RoutedEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information,0,"ScreenBgndButton: got click or touch {0}",e);
            // Only the first tap from Disabled starts a timer; later taps while Enabled or
            // FullyEnabled just re-show the keys.
            if (m_enabled == EnableState.Disabled)
            {
                m_enabled = EnableState.Enabled;
                // Red at full opacity marks the window as armed and waiting for key presses.
                ChangeButtonColour(sender, m_blockedColour, 1);
                var timer = new DispatcherTimer(TimeSpan.FromSeconds(PadlocksTimeout),
                    DispatcherPriority.Normal,
                    ResetBackgroundButton, Dispatcher);
                timer.IsEnabled = true;
            }
            // The keys are made visible on every tap, even when no new timer starts.
            m_keyButtonL.Visibility = Visibility.Visible;
            m_keyButtonR.Visibility = Visibility.Visible;
            m_topButton.Visibility = Visibility.Visible;
        }

        private void m_keyButton_OnClick(object sender, RoutedEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information,0,"KeyButton: got click or touch {0}",e);
            PressKeyButton(sender);
        }

        /// <summary>
        /// Animates the drop-shadow of sender from the tracked m_colour and m_opacity to the new
        /// values over 500 ms. The fields are the only record of the current effect state, so they
        /// must always match the effect. The sender's Effect must already be set (CreateBorderEffect
        /// does this), or the cast and call fail.
        /// </summary>
        private void ChangeButtonColour(object sender, Color newColour, double newOpacity)
        {
            if (newColour != m_colour)
            {
                var colourAnimation = new ColorAnimation(m_colour, newColour, TimeSpan.FromMilliseconds(AnimationTransitionInterval));
                m_colour = newColour;
                ((UIElement) sender).Effect.BeginAnimation(DropShadowEffect.ColorProperty, colourAnimation);
            }
            if (newOpacity == m_opacity)
                return;
            var opacityAnimation = new DoubleAnimation(m_opacity, newOpacity, TimeSpan.FromMilliseconds(AnimationTransitionInterval));
            m_opacity = newOpacity;
            ((UIElement) sender).Effect.BeginAnimation(DropShadowEffect.OpacityProperty, opacityAnimation);
        }

        private void PressKeyButton(object sender)
        {
            // All three still checked means this is the first press since the last reset, so the
            // key-sequence timeout starts here. Example: tap L, then top, then R within 5 s, and
            // the third press finds none checked and raises Ok.
            if (m_keyButtonR.Checked && 
                m_topButton.Checked &&
                m_keyButtonL.Checked)
            {
                var timer = new DispatcherTimer(TimeSpan.FromSeconds(PadlocksTimeout),
                    DispatcherPriority.Normal,
                    ResetKeyButtons, Dispatcher);
                timer.IsEnabled = true;
            }
            ((PriroraButton)sender).Checked = false;
            // FullyEnabled stops the pending background timer from reverting the shadow, because
            // that timer only acts while the state is Enabled.
            m_enabled = EnableState.FullyEnabled;
            ChangeButtonColour(m_screenBackgroundButton, m_unblockedColour, 1);
            // Any key still checked means the sequence is incomplete; the response is raised only
            // after the last one is cleared.
            if (m_keyButtonL.Checked || m_topButton.Checked || m_keyButtonR.Checked) 
                return;
            OnButtonResponse(new DialogResponseData(m_id.DataId, ResponseType.Ok, ""));
        }
        

        private void ResetBackgroundButton(object sender, EventArgs eventArgs)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SurfaceLockWindow.ResetBackgroundButton");
                ((DispatcherTimer) sender).Tick -= ResetBackgroundButton;
                ((DispatcherTimer) sender).Stop();
                // If a key was pressed since the tap, the state is FullyEnabled and the armed look
                // is left for ResetKeyButtons to clear.
                if (m_enabled == EnableState.Enabled)
                {
                    m_enabled = EnableState.Disabled;
                    ChangeButtonColour(m_screenBackgroundButton, m_unblockedColour, DefaultEffectOpacity);
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
        
        private void ResetKeyButtons(object sender, EventArgs eventArgs)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SurfaceLockWindow.ResetKeyButtons");
                ((DispatcherTimer) sender).Tick -= ResetKeyButtons;
                ((DispatcherTimer) sender).Stop();
                // Re-checking all three restores the starting condition, so the next press
                // restarts the timeout. This runs even after an Ok response has been raised.
                m_keyButtonL.Checked = true;
                m_topButton.Checked = true;
                m_keyButtonR.Checked = true;
                ChangeButtonColour(m_screenBackgroundButton, m_unblockedColour, DefaultEffectOpacity);
                m_enabled = EnableState.Disabled;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
      
        private void CreateBorderEffect()
        {
            DropShadowEffect borderEffect;
            m_colour = m_unblockedColour;
            m_opacity = DefaultEffectOpacity;
            // ShadowDepth 0 centres the shadow, so it shows as a glow 32 units wide around the
            // button rather than an offset shadow.
            borderEffect = new DropShadowEffect
            {
                Color = m_colour,
                Opacity = m_opacity,
                BlurRadius = 32,
                ShadowDepth = 0
            };
            m_screenBackgroundButton.Effect = borderEffect;
        }
        
        private void ApplyStyles(bool small)
        {
            try
            {
                // The small and large sets differ only in which resource styles are used; the top
                // button shares the right-key style in both.
                if (small)
                {
                    m_lockAppPanel.Style = s_smallButtonGridStyle;
                    m_keyButtonL.Style = s_smallLowerButtonLStyle;
                    m_keyButtonR.Style = s_smallLowerButtonRStyle;
                    m_topButton.Style = s_smallTopButtonStyle;
                }
                else
                {
                    m_lockAppPanel.Style = s_largeButtonGridStyle;
                    m_keyButtonL.Style = s_largeLowerButtonLStyle;
                    m_keyButtonR.Style = s_largeLowerButtonRStyle;
                    m_topButton.Style = s_largeTopButtonStyle;
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ApplyStyles: could not apply styles to control: {0}", e);
            }
        }

        /// <summary>
        /// Disabled is idle, Enabled means the background was tapped and its timer is pending, and
        /// FullyEnabled means at least one key was pressed.
        /// </summary>
        private enum EnableState
        {
            Disabled,
            Enabled,
            FullyEnabled
        }
    }
}
