using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PRIRORA.GUIUtils;
using PRIRORA.GUIUtils.Images;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
using PRIRORA.NetworkTypes;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.WpfCustomControls.Utils;
using PRIRORA.Severity;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Base class for buttons which use BitmapImages as their representation.
    /// In addition to the standard enabled, disabled and mouseOver states, these buttons provide a "Checked" state.
    /// </summary>
    public abstract class BitmapButton : VisualContainer, ICheckable, IScrollable
    {
        /// <summary>
        /// The trace source is named after the declaring type, so every subclass shares this one
        /// source and its events appear under the base class name.
        /// </summary>
        protected static readonly SeverityTraceSource Trace = new SeverityTraceSource(MethodInfo.GetCurrentMethod().DeclaringType.Name);
        /// <summary>
        /// Shared fallback used whenever no per-instance glow brush has been set, so a button
        /// always has a glow colour to pass to its decorator.
        /// </summary>
        private static readonly System.Windows.Media.Brush s_defaultGlowBrush = LedColourToFillBrushConverter.ConvertToSolidBrush(LedColourType.DarkRed);

        #region Instance variables

        /// <summary>
        /// Set by a scrollable ancestor via IScrollable and cleared on each touch down and up;
        /// while true a touch release does not execute the command.
        /// </summary>
        private bool parentHasScrolled;
        private Window parentWindow;
        /// <summary>
        /// Backing field for TouchedOrPressed; only change it through the property so the glow
        /// overlay stays in step with it.
        /// </summary>
        private bool touchedOrPressed;

        private BitmapImage uncheckedBitmap;
        private BitmapImage checkedBitmap;
        private BitmapImage mouseOverBitmap;
        private BitmapImage checkedMouseOverBitmap;
        private BitmapImage disabledBitmap;

        /// <summary>
        /// This member holds information about the visual that is used to provide <see cref="TouchedOrPressed"/> Glow.
        /// </summary>
        private GlowRectangleDecorator glowDecorator = null;

        private Brush glowBrush = null;

        /// <summary>
        /// The single child visual into which the current state bitmap is redrawn; it is added once
        /// in the constructor and never replaced.
        /// </summary>
        private readonly DrawingVisual drawingVisual = new DrawingVisual();

        #endregion Instance variables

        #region Dependency Properties

        /// <summary>
        /// Dependency property representing the name of the bitmap to be used as the base of this BitmpButton.
        /// </summary>
        public static readonly DependencyProperty ButtonBmpPrefixProperty = DependencyProperty.Register(
            "ButtonBmpPrefix", typeof(string), typeof(BitmapButton), new PropertyMetadata(string.Empty, (d, e) => ((BitmapButton)d).ButtonBmpPrefixChanged(e)));

        /// <summary>
        /// Gets or sets the name to be used as the base for the 'ButtonOff', 'ButtonOn' and 'ButtonOffMouseOver' images.
        /// </summary>
        public string ButtonBmpPrefix
        {
            get { return (string)this.GetValue(ButtonBmpPrefixProperty); }
            set { this.SetValue(ButtonBmpPrefixProperty, value); }
        }

        /// <summary>
        /// Dependency property representing the <see cref="ICommand"/> that is executed when the button is pressed _and_ the button has just been released (therefore
        /// 'pressed' == 'clicked').
        /// </summary>
        public static readonly DependencyProperty PressReleaseCommandProperty =
            DependencyProperty.Register("PressReleaseCommand", typeof(ICommand), typeof(BitmapButton), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the <see cref="ICommand"/> that is executed when the button is pressed _and_ the button has just been released.
        /// </summary>
        public ICommand PressReleaseCommand
        {
            get { return (ICommand)this.GetValue(PressReleaseCommandProperty); }
            set { this.SetValue(PressReleaseCommandProperty, value); }
        }

        /// <summary>
        /// Dependency property representing the <see cref="Checked"/> property.
        /// </summary>
        public static readonly DependencyProperty CheckedProperty =
            DependencyProperty.Register("Checked", typeof(bool), typeof(BitmapButton), new PropertyMetadata(false, (d, e) => ((BitmapButton)d).CheckedChanged(e)));

        /// <summary>
        /// Gets or sets the checked state of the button.
        /// </summary>
        public bool Checked
        {
            get { return (bool)this.GetValue(CheckedProperty); }
            set { this.SetValue(CheckedProperty, value); }
        }

        #endregion Dependency Properties

        #region Construction

        /// <summary>
        /// Constructor.
        /// </summary>
        public BitmapButton()
        {
            // The drawing visual must be a child before any state change calls ExtractVector,
            // otherwise the rendered bitmap would not be part of the visual tree.
            this.AddChild(this.drawingVisual);

            this.IsEnabledChanged += this.OnIsEnabledChanged;
            this.DataContextChanged += this.OnDataContextChanged;
            this.IsVisibleChanged += this.OnIsVisibleChanged;
            this.SizeChanged += this.OnRenderSizeChanged;
        }

        /// <summary>
        /// Gets and sets the brush that is used to render the glow effect of this <see cref="BitmapButton"/>.
        /// </summary>
        public System.Windows.Media.Brush GlowBrush
        {
            // Reading returns the default brush when none was set, so the value read back can
            // differ from the value last assigned, which may be null.
            get
            {
                return this.glowBrush ?? s_defaultGlowBrush;
            }
            set
            {
                this.glowBrush = value;

                // The decorator is only created once the button first becomes visible; before that
                // the brush is stored and picked up at creation time.
                if (this.glowDecorator != null)
                {
                    this.glowDecorator.UpdateGlowBrush(this.glowBrush);
                }
            }
        }

        /// <summary>
        /// Runs once only: the handler unsubscribes itself, so the decorator and parent window are
        /// captured the first time visibility changes and are never refreshed if the button later
        /// moves to another window.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The decorator takes the current GlowBrush, so a brush assigned before this point is
            // honoured.
            this.glowDecorator = new GlowRectangleDecorator(this, this.GlowBrush);
            // The window is needed to listen for touches anywhere on it; it stays null if the
            // button is not in a window yet, and the window-wide cancel is then skipped.
            this.parentWindow = Window.GetWindow(this);
            this.IsVisibleChanged -= this.OnIsVisibleChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.OnButtonDataContextChanged(this.DataContext);
        }

        /// <summary>
        /// Called when the data context of this button (<see cref="FrameworkElement.DataContext"/>) is changed.
        /// Sub-classes can override this method to handle this event.
        /// </summary>
        /// <param name="buttonDataContext">The new data context.</param>
        protected virtual void OnButtonDataContextChanged(object buttonDataContext)
        {
        }
        #endregion Construction

        #region Rendering / Visualisation

        /// <summary>
        /// Handles the RenderSizeChanged event.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="sizeChangedEventArgs">The event details.</param>
        protected virtual void OnRenderSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // A new size changes the target rectangle, so the bitmap must be redrawn to fill it.
            this.ExtractVector();
            // Null-conditional because size changes can arrive before the first visibility change
            // creates the decorator.
            this.glowDecorator?.UpdateRenderSize(sizeChangedEventArgs.NewSize);
        }

        private void ButtonBmpPrefixChanged(DependencyPropertyChangedEventArgs token)
        {
            this.CreateBitmapImages();
        }

        /// <summary>
        /// All state images derive from one prefix; for example a prefix of "Mute" loads
        /// "MuteButtonOff.png", "MuteButtonOn.png" and "MuteButtonOffMouseOver.png".
        /// </summary>
        private void CreateBitmapImages()
        {
            string prefix = this.ButtonBmpPrefix;
            this.uncheckedBitmap = MakeBitmapImage(prefix + "ButtonOff.png");
            this.checkedBitmap = MakeBitmapImage(prefix + "ButtonOn.png");
            this.mouseOverBitmap = MakeBitmapImage(prefix + "ButtonOffMouseOver.png");

            // The checked state has no separate mouse-over graphic.
            this.checkedMouseOverBitmap = this.checkedBitmap;

            // The unchecked graphic is also used when the button is not enabled.
            this.disabledBitmap = this.uncheckedBitmap;
        }

        /// <summary>
        /// Makes a BitmapImage from a fully qualified path to a png image resource file.
        /// </summary>
        /// <param name="bmpName">Image resource file name and path.</param>
        /// <returns>A WPF BitmapImage containing the chosen graphic.</returns>
        protected static BitmapImage MakeBitmapImage(string bmpName)
        {
            // Images come from a shared cache in the HiDPI category, so buttons with the same
            // prefix reuse the same bitmap instances.
            return BitmapImageCache.GetImage(BitmapImageCache.ImageCategory.HiDPI, bmpName, true);
        }

        #endregion Rendering / Visualisation

        #region Action and State

        /// <summary>
        /// Called when this button should emulate the behaviour of a <see cref="System.Windows.Controls.Button"/> being single-clicked, Sends a <code>Press</code> and a <code>Release</code> signal
        /// to the underlying model - from the click.
        /// (The behaviour of these protected methods can be extended in sub-classes, as necessary.)
        /// </summary>
        protected virtual void SendPressAndRelease()
        {
            // CanExecute is checked first so a command that refuses this button is silently not
            // run.
            if (this.PressReleaseCommand != null && this.PressReleaseCommand.CanExecute(this))
            {
                this.PressReleaseCommand.Execute(this);
            }
        }

        /// <summary>
        /// Called if this button must emulate the behaviour of a <see cref="System.Windows.Controls.Button"/> being pressed. (Only called in the 'pressed' case).
        /// </summary>
        protected virtual void SendPress()
        {
        }

        /// <summary>
        /// Called if this button must emulate the behaviour of a <see cref="System.Windows.Controls.Button"/> being released. (Only called in the 'release' case).
        /// </summary>
        protected virtual void SendRelease()
        {
        }

        #endregion Action and State

        #region Visual changes in response to state

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If we're not enabled and we were pressed, reset that.
            if (!this.IsEnabled)
            {
                // Clears the pressed state and its glow so a button disabled mid-press does not
                // stay lit or fire on a later release.
                this.TouchedOrPressed = false;
            }

            this.ExtractVector();
        }

        private void CheckedChanged(DependencyPropertyChangedEventArgs e)
        {
            this.OnCheckedChanged(e);
        }

        /// <summary>
        /// Called when the <see cref="Checked"/> property changes. Redraws the button graphic.
        /// </summary>
        /// <param name="args">The event details.</param>
        protected virtual void OnCheckedChanged(DependencyPropertyChangedEventArgs args)
        {
            this.ExtractVector();
        }

        #endregion Visual changes in response to state

        #region Event handling

        /// <summary>
        /// Raises the <see cref="UIElement.MouseDown"/> event.
        /// We handle this event to fulfill the emulated press/release behaviour of <see cref="System.Windows.Controls.Button"/>
        /// Refer to <see cref="Control.HandlesScrolling"/> to understand how we handle touch events while in a scrollable surface, hence only handle touch events
        /// when touchedOrPressed is true.
        /// </summary>
        /// <param name="e">The event details.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // This calls the general MouseDown handler of the base rather than the left-button
            // one.
            base.OnMouseDown(e);

            if (!this.IsEnabled)
                return;

            this.StartPressedAction();
        }

        /// <summary>
        /// Raises the <see cref="UIElement.PreviewTouchDown"/> event.
        /// We handle this event to listen for touches anywhere on the containing window, so that the pressed state can be cancelled.
        /// </summary>
        /// <param name="e">The event details.</param>
        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            base.OnPreviewTouchDown(e);

            if (this.parentWindow != null)
            {
                // Subscribes to touches on the whole window so a touch elsewhere cancels the
                // pressed state; the handler is removed again on touch leave.
                this.parentWindow.TouchDown += this.MainWindow_OnTouchDown;
            }

            // The base preview handler runs a second time here, after the window subscription.
            base.OnPreviewTouchDown(e);
        }

        /// <summary>
        /// Raises the <see cref="UIElement.TouchDown"/> event.
        /// We handle this event to fulfill the emulated press/release behaviour of <see cref="System.Windows.Controls.Button"/>
        /// Refer to <see cref="Control.HandlesScrolling"/> to understand how we handle touch events while in a scrollable surface, hence only handle touch events
        /// when touchedOrPressed is true.
        /// </summary>
        /// <param name="e">The event details.</param>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            // A new touch starts a fresh gesture, so a scroll flag left from an earlier gesture
            // must not suppress this one.
            this.ParentHasScrolled = false;

            // Touch input is ignored entirely when the process is not handling touch, leaving
            // press handling to the mouse path.
            if (!this.IsEnabled || !ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            this.StartPressedAction();
        }

        /// <summary>
        /// Puts the button into the touched or pressed state.
        /// </summary>
        private void StartPressedAction()
        {
            this.TouchedOrPressed = true;
        }

        /// <summary>
        /// Raises the <see cref="UIElement.PreviewMouseLeftButtonUp"/> event.
        /// We handle this event to fulfill the emulated press/release behaviour of <see cref="System.Windows.Controls.Button"/>
        /// </summary>
        /// <param name="e">The event details.</param>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);

            // The command only runs when the press began on this button; a release after the mouse
            // left, which clears the pressed state, does nothing.
            if (!this.TouchedOrPressed)
                return;

            // The command is fired on the preview up event, before OnMouseLeftButtonUp clears the
            // pressed state; reversing that order would stop clicks from working.
            this.SendPressAndRelease();
        }

        /// <summary>
        /// Raises the OnMouseLeftButtonUp event.
        /// We handle this event to 
        ///  a) fulfill the required behaviour of the <see cref="System.Windows.Controls.Button"/> emulation (i.e. send a PressRelease command to the model, change the visual state, etc).
        ///  b) make sure the touched/pressed glow is removed.
        /// </summary>
        /// <param name="e">The event details.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // Capture is released only if this button holds it, so capture held by another element
            // is not disturbed.
            if (object.Equals(e.MouseDevice.Captured, this))
            {
                this.ReleaseMouseCapture();
            }

            if (!this.IsEnabled)
                return;

            // Both flags are cleared only while enabled; when disabled the IsEnabledChanged
            // handler has already cleared the pressed state.
            this.ParentHasScrolled = false;
            this.TouchedOrPressed = false;
        }

        /// <summary>
        /// Raises the OnTouchUp event.
        /// We handle this event to 
        ///  a) fulfill the required behaviour of the <see cref="System.Windows.Controls.Button"/> emulation (i.e. send a PressRelease command to the model, change the visual state, etc).
        ///  b) make sure the touched/pressed glow is removed.
        ///  Refer to <see cref="Control.HandlesScrolling"/> to understand how we handle touch events while in a scrollable surface, hence only handle touch events
        ///  when touchedOrPressed is true.
        /// </summary>
        /// <param name="e">The event details.</param>
        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);

            if (!this.IsEnabled || !ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            if (this.TouchedOrPressed)
            {
                // A touch that turned into a scroll of the parent must not count as a tap.
                if (!this.ParentHasScrolled)
                {
                    this.SendPressAndRelease();
                }
            }

            this.ParentHasScrolled = false;
            this.TouchedOrPressed = false;
        }

        /// <summary>
        /// Raises the OnMouseEnter event.
        /// </summary>
        /// <param name="e">The event details.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (!this.IsEnabled)
                return;

            // Redraws so the mouse-over image replaces the normal one.
            this.ExtractVector();
        }

        /// <summary>
        /// Raises the OnMouseLeave event.
        /// We handle this event to make sure the TouchedOrPressed glow effect is removed.
        /// </summary>
        /// <param name="e">The event details.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            if (!this.IsEnabled)
                return;

            // Leaving cancels the press, so releasing outside the button does not execute the
            // command.
            this.TouchedOrPressed = false;
            this.ExtractVector();
        }

        /// <summary>
        /// Raises the OnTouchLeave event.
        /// We handle this event to make sure the TouchedOrPressed glow effect is removed.
        /// </summary>
        /// <param name="e">The event details.</param>
        protected override void OnTouchLeave(TouchEventArgs e)
        {
            base.OnTouchLeave(e);

            if (!this.IsEnabled || !ProcessUtil.ShouldHandleTouchEvents)
                return;

            this.TouchedOrPressed = false;

            if (this.parentWindow != null)
            {
                // Undoes the window subscription made on preview touch down, keeping repeated
                // touches from stacking handlers.
                this.parentWindow.TouchDown -= this.MainWindow_OnTouchDown;
            }
        }

        /// <summary>
        /// EventHandler for the touch down event on the top-level window containing this buton. Cancels the Pressed state
        /// of the button. I.e. pressing the button is a multi-stage ACT process - first access the button is displayed in the
        /// pressed state, then on release the associated command is executed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event details.</param>
        private void MainWindow_OnTouchDown(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            var source = e.OriginalSource as DependencyObject;
            // A touch whose original source is this button is the press itself and must not cancel
            // it; touches on its children do count as elsewhere.
            if (source != null && source.Equals(this))
            {
                return;
            }

            this.TouchedOrPressed = false;
        }

        #endregion Event handling

        #region Overrides of FrameworkElement

        /// <summary>
        /// Measure the size requirements of this control
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The control always asks for its explicit Width and Height; with either unset it
            // reports NaN, so both should be set.
            return new Size(this.Width, this.Height);
        }

        /// <summary>
        /// Arrange the control in the required area
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        #endregion Overrides of FrameworkElement

        /// <summary>
        /// Begins the process of drawing all button graphics of this instance to its <see cref="Visual"/>.
        /// "Extracts" = "Foregrounds" = "pulls out" the graphic state.
        /// This is done by examining the image associated with the current <see cref="BitmapButton"/> state and rendering it to the <see cref="drawingVisual"/> member.
        /// </summary>
        private void ExtractVector()
        {
            Rect rectangle = new Rect(this.RenderSize);

            BitmapImage pickedBitmap = null;

            // The disabled image takes priority over mouse over and checked, but only if one
            // exists; otherwise the normal state rules apply.
            if (!this.IsEnabled && this.disabledBitmap != null)
            {
                pickedBitmap = this.disabledBitmap;
            }
            else if (this.IsMouseOver)
            {
                pickedBitmap = this.Checked ? this.checkedMouseOverBitmap : this.mouseOverBitmap;
            }
            else
            {
                pickedBitmap = this.Checked ? this.checkedBitmap : this.uncheckedBitmap;
            }

            // With no prefix loaded all bitmaps may be null; the previous drawing is then left in
            // place and an error is traced.
            if (pickedBitmap == null)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "No valid bitmap found during BitmapButton.OnRender()");
                return;
            }

            // Render the bitmap in the drawing context
            DrawingVisualUtils.RenderBitmap(this.drawingVisual, pickedBitmap, rectangle);
        }

        #region TouchedOrPressed Glow Effect

        //
        // This region contains all of the code pertaining to the display and manipulation of an overlay-'glow' effect that we
        // add to buttons that are Touched or Pressed. Generally speaking, this method executes in response to a state transition
        // on either property.
        //
        /// <summary>
        /// Gets and sets a boolean indicating whether or not this button is in the Touched or Pressed state.
        /// </summary>
        public bool TouchedOrPressed
        {
            get { return this.touchedOrPressed; }
            set
            {
                // Setting the current value again is ignored, so the glow is only added or removed
                // on a real transition.
                if (this.touchedOrPressed == value)
                    return;

                this.touchedOrPressed = value;
                this.UpdateTouchGlow();
            }
        }

        /// <summary>
        /// Sets the glow-decorator on/off to display a "TouchedOrPressed" glow effect on the underlying graphic visual.
        /// This function by-passes the "TouchedOrPressed" state and can set the state of the glow decorator <b>despite</b>
        /// the TouchedOrPressed bool.
        /// </summary>
        /// <param name="on">True to apply the overlay, false to remove it.</param>
        protected void SetTouchGlow(bool on)
        {
            // Glow is only visible when we're actually visible (i.e we won't see it if we're sleeping with the fishes)
            if (this.IsVisible)
            {
                // When invisible nothing is added or removed, so a change made while hidden is not
                // reflected once shown again.
                if (on)
                {
                    this.glowDecorator?.AddAdorner();
                }
                else
                {
                    this.glowDecorator?.RemoveAdorner();
                }
            }
        }

        /// <summary>
        /// Called in response to a state-transition event for <see cref="TouchedOrPressed"/>. Updates the <see cref="Visual"/> state of this control to either apply or
        /// remove the touched or pressed glow layer.
        /// </summary>
        protected virtual void UpdateTouchGlow()
        {
            this.SetTouchGlow(this.TouchedOrPressed);
        }

        #endregion TouchedOrPressed Glow Effect

        /// <summary>
        /// Gets/sets whether this control is a child of a scrollable control that has been scrolled.
        /// </summary>
        public bool ParentHasScrolled
        {
            get
            {
                return this.parentHasScrolled;
            }
            set
            {
                this.parentHasScrolled = value;
            }
        }
    }
}
