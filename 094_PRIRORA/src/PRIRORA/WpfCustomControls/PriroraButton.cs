/*
 * A WPF button that raises its own Click from mouse and touch releases, based on a ButtonTouched
 * flag, rather than relying on Button's built-in click. A press on an enabled button sets the
 * flag. A release raises Click if the flag is still set, and raises DoubleTap first when the
 * previous release falls within the system double-click time. Leaving the button, disabling it, or
 * a touch elsewhere on the window clears the flag. Touch handling is skipped whenever
 * ProcessUtil.ShouldHandleTouchEvents is false. Changes to Checked and OutputValid call a virtual
 * hook and then raise a bubbling routed event.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using PRIRORA.Utils.NativeInterop.Win32;
using PRIRORA.GUIUtils;
using PRIRORA.NetworkTypes;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.WpfCustomControls
{
    public class PriroraButton : Button, ICheckable, IScrollable
    {
	    public static readonly DependencyProperty ButtonBrushProperty;
	    public static readonly DependencyProperty ButtonOpacityProperty;
	    public static readonly DependencyProperty ButtonTouchedProperty;
		public static readonly DependencyProperty CheckedProperty;
		public static readonly DependencyProperty CheckedBackgroundProperty;
		public static readonly DependencyProperty CheckedForegroundProperty;
		public static readonly DependencyProperty MainColourProperty;
		public static readonly DependencyProperty OverBrushProperty;
	    public static readonly DependencyProperty TouchLeaveExtendSizeXProperty;
		public static readonly DependencyProperty TouchLeaveExtendSizeYProperty;
        public static readonly DependencyProperty UncheckedBackgroundProperty;
        public static readonly DependencyProperty UncheckedForegroundProperty;
	    public static readonly DependencyProperty DisabledForegroundProperty;
	    public static readonly DependencyProperty DisabledBackgroundProperty;
	    public static readonly DependencyProperty DisabledBorderProperty;
	    public static readonly DependencyProperty OutputValidProperty;
	    public static readonly DependencyProperty TouchGlowProperty;
	    public static readonly RoutedEvent DoubleTapEvent;
	    public static readonly RoutedEvent CheckedChangedEvent;
	    public static readonly RoutedEvent OutputValidChangedEvent;
		
	    /// <summary>
	    /// Registers every dependency property and routed event once per type. The three Disabled
	    /// brush defaults are looked up in Application.Current's resources when the type is first
	    /// initialised, so a resource added later does not change them. TryFindResource gives null
	    /// when no resource is found, which makes the default null.
	    /// </summary>
	    static PriroraButton()
	    {
		    ButtonBrushProperty = DependencyProperty.Register(nameof(ButtonBrush), typeof(Brush), typeof(PriroraButton), new PropertyMetadata(null));
			ButtonOpacityProperty = DependencyProperty.Register(nameof(ButtonOpacity), typeof(double), typeof(PriroraButton), new UIPropertyMetadata(1.0));
		    // No metadata is given, so ButtonTouched defaults to false. Each press sets it, and
		    // each release, leave or disable clears it.
		    ButtonTouchedProperty = DependencyProperty.Register(nameof(ButtonTouched), typeof(bool), typeof(PriroraButton));
		    // WPF calls OnCheckedChanged only when the value actually changes, so setting Checked
		    // to its current value raises no CheckedChanged event.
		    CheckedProperty = DependencyProperty.Register(nameof(Checked), typeof(bool), typeof(PriroraButton), new PropertyMetadata(false, OnCheckedChanged));
			CheckedBackgroundProperty = DependencyProperty.Register(nameof(CheckedBackground), typeof(Brush), typeof(PriroraButton), new PropertyMetadata(null));
			CheckedForegroundProperty = DependencyProperty.Register(nameof(CheckedForeground), typeof(Brush), typeof(PriroraButton), new PropertyMetadata(Brushes.Black));
			MainColourProperty = DependencyProperty.Register(nameof(MainColour), typeof(LedColourType), typeof(PriroraButton));
			OverBrushProperty = DependencyProperty.Register(nameof(OverBrush), typeof(Brush), typeof(PriroraButton), new PropertyMetadata(null));
		    // Both extend sizes default to 16. No code in this class reads them.
		    TouchLeaveExtendSizeXProperty = DependencyProperty.Register(nameof(TouchLeaveExtendSizeX), typeof(double), typeof(PriroraButton), new UIPropertyMetadata(16.0));
			TouchLeaveExtendSizeYProperty = DependencyProperty.Register(nameof(TouchLeaveExtendSizeY), typeof(double), typeof(PriroraButton), new UIPropertyMetadata(16.0));
			UncheckedBackgroundProperty = DependencyProperty.Register(nameof(UncheckedBackground), typeof(Brush), typeof(PriroraButton), new PropertyMetadata(null));
			UncheckedForegroundProperty = DependencyProperty.Register(nameof(UncheckedForeground), typeof(Brush), typeof(PriroraButton), new PropertyMetadata(Brushes.Black));
			DisabledForegroundProperty = DependencyProperty.Register(nameof(DisabledForeground), typeof(Brush), typeof(PriroraButton), new PropertyMetadata((SolidColorBrush)Application.Current.TryFindResource("ButtonDisabledForegroundBrush")));
			DisabledBackgroundProperty = DependencyProperty.Register(nameof(DisabledBackground), typeof(Brush), typeof(PriroraButton), new PropertyMetadata((Brush)Application.Current.TryFindResource("DisabledBackgroundBrush")));
			DisabledBorderProperty = DependencyProperty.Register(nameof(DisabledBorder), typeof(Brush), typeof(PriroraButton), new PropertyMetadata((Brush)Application.Current.TryFindResource("DisabledBorderBrush")));
		    // OutputValid starts as true, so only a change to false or back runs
		    // OnOutputValidChanged.
		    OutputValidProperty = DependencyProperty.Register(nameof(OutputValid), typeof(bool), typeof(PriroraButton), new PropertyMetadata(true, OnOutputValidChanged));
		    TouchGlowProperty = DependencyProperty.Register(nameof(TouchGlow), typeof(bool), typeof(PriroraButton), new PropertyMetadata(false));
			
			// All three events bubble, so an ancestor container can handle them for many buttons
			// at once.
			DoubleTapEvent = EventManager.RegisterRoutedEvent(nameof(DoubleTap), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PriroraButton));
		    CheckedChangedEvent = EventManager.RegisterRoutedEvent(nameof(CheckedChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PriroraButton));
			OutputValidChangedEvent = EventManager.RegisterRoutedEvent(nameof(OutputValidChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PriroraButton));

		    // Makes WPF look up a default style keyed by PriroraButton instead of the plain Button
		    // style.
		    DefaultStyleKeyProperty.OverrideMetadata(typeof(PriroraButton), new FrameworkPropertyMetadata(typeof(PriroraButton)));
		}

	    // Lets derived classes mark that a parent has scrolled, so that a touch release is then ignored.
	    public bool ParentHasScrolled { get; set; }

	    public Brush ButtonBrush
	    {
		    get => (Brush)GetValue(ButtonBrushProperty);
		    set => SetValue(ButtonBrushProperty, value);
	    }
	    
	    public double ButtonOpacity
	    {
		    get => (double)GetValue(ButtonOpacityProperty);
		    set => SetValue(ButtonOpacityProperty, value);
	    }
	    
	    public bool ButtonTouched
	    {
		    get => (bool)GetValue(ButtonTouchedProperty);
		    set => SetValue(ButtonTouchedProperty, value);
	    }
		
		// ReSharper disable once InconsistentNaming
	    private static void OnCheckedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	    {
		    ((PriroraButton) sender).OnCheckedChanged(e);
		    ((PriroraButton) sender).RaiseCheckedChangedEvent();
		}
		/// <summary>
		/// Hook for subclasses. It runs before the CheckedChanged routed event is raised, so a
		/// subclass reacts before any outside handler sees the event.
		/// </summary>
		protected virtual void OnCheckedChanged(DependencyPropertyChangedEventArgs args)
		{
		    
	    }

	    public bool Checked
	    {
		    get => (bool) GetValue(CheckedProperty);
		    set => SetValue(CheckedProperty, value);
	    }

		public Brush CheckedBackground
	    {
		    get => (Brush) GetValue(CheckedBackgroundProperty);
		    set => SetValue(CheckedBackgroundProperty, value);
	    }
	    
	    public Brush CheckedForeground
	    {
		    get => (Brush) GetValue(CheckedForegroundProperty);
		    set => SetValue(CheckedForegroundProperty, value);
	    }
	    
	    public LedColourType MainColour
	    {
		    get => (LedColourType) GetValue(MainColourProperty);
		    set => SetValue(MainColourProperty, value);
	    }
	    
	    public Brush OverBrush
	    {
		    get => (Brush) GetValue(OverBrushProperty);
		    set => SetValue(OverBrushProperty, value);
	    }

		public double TouchLeaveExtendSizeX
	    {
		    get => (double) GetValue(TouchLeaveExtendSizeXProperty);
		    set => SetValue(TouchLeaveExtendSizeXProperty, value);
	    }
		public double TouchLeaveExtendSizeY
	    {
		    get => (double) GetValue(TouchLeaveExtendSizeYProperty);
		    set => SetValue(TouchLeaveExtendSizeYProperty, value);
	    }

	    public Brush UncheckedBackground
	    {
		    get => (Brush) GetValue(UncheckedBackgroundProperty);
		    set => SetValue(UncheckedBackgroundProperty, value);
	    }
	    
	    public Brush UncheckedForeground
	    {
		    get => (Brush) GetValue(UncheckedForegroundProperty);
		    set => SetValue(UncheckedForegroundProperty, value);
	    }
	    public Brush DisabledForeground
	    {
		    get => (Brush) GetValue(DisabledForegroundProperty);
		    set => SetValue(DisabledForegroundProperty, value);
	    }
	    public Brush DisabledBackground
	    {
		    get => (Brush) GetValue(DisabledBackgroundProperty);

		    // ReSharper disable once AnnotateNotNullTypeMember - JetBrains Rider bug https://youtrack.jetbrains.com/issue/RIDER-6193
		    set => SetValue(DisabledBackgroundProperty, value);
	    }
	    public Brush DisabledBorder
	    {
		    get => (Brush) GetValue(DisabledBorderProperty);
		    set => SetValue(DisabledBorderProperty, value);
	    }

	    // ReSharper disable once InconsistentNaming
	    private static void OnOutputValidChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	    {
		    ((PriroraButton) sender).OnOutputValidChanged(e);
		    ((PriroraButton) sender).RaiseOutputValidChangedEvent();
	    }
	    /// <summary>
	    /// Hook for subclasses. It runs before OutputValidChanged is raised.
	    /// </summary>
	    protected virtual void OnOutputValidChanged(DependencyPropertyChangedEventArgs args) { }
	    
	    public bool OutputValid
	    {
		    get => (bool) GetValue(OutputValidProperty);
		    set => SetValue(OutputValidProperty, value);
	    }
	    
	    public bool TouchGlow
	    {
		    get => (bool) GetValue(TouchGlowProperty);
		    set => SetValue(TouchGlowProperty, value);
	    }

	    public event RoutedEventHandler DoubleTap
	    {
		    add => AddHandler(DoubleTapEvent, value);
		    remove => RemoveHandler(DoubleTapEvent, value);
	    }
	    
	    private void RaiseDoubleTapEvent()
	    {
		    RaiseEvent(new RoutedEventArgs(DoubleTapEvent)
		    {
			    Source = this
		    });
	    }
	    
	    public event RoutedEventHandler CheckedChanged
	    {
		    add => AddHandler(CheckedChangedEvent, value);
		    remove => RemoveHandler(CheckedChangedEvent, value);
	    }
	    
	    private void RaiseCheckedChangedEvent()
	    {
		    RaiseEvent(new RoutedEventArgs(CheckedChangedEvent)
		    {
			    Source = this
		    });
	    }
	    
	    public event RoutedEventHandler OutputValidChanged
	    {
		    add => AddHandler(OutputValidChangedEvent, value);
		    remove => RemoveHandler(OutputValidChangedEvent, value);
	    }

	    private void RaiseOutputValidChangedEvent()
	    {
		    RaiseEvent(new RoutedEventArgs(OutputValidChangedEvent)
		    {
			    Source = this
		    });
	    }

        /// <summary>
        /// Subscribes to IsEnabledChanged once, after initialisation, so that disabling the control
        /// can clear a pending press.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            IsEnabledChanged += OnIsEnabledChanged;
        }

        /// <summary>
        /// Subscribed on the hosting window in OnPreviewTouchDown. It catches touches that land
        /// outside this button while it is marked as touched.
        /// </summary>
        protected virtual void OnMainWindowTouchDownEvent(object sender, TouchEventArgs e)
        {
            // A touch on this button itself is ignored; a touch elsewhere on the window resets the touched state.

			if (!ProcessUtil.ShouldHandleTouchEvents)
                return;

	        // Walks up from the element that was actually touched. If that element belongs to this
	        // button, the touch is this button's own press and must not clear it.
	        if (e.OriginalSource is DependencyObject dependencyObject)
	        {
		        var prirora = dependencyObject.GetFirstAncestorOfType<PriroraButton>();
		        if (Equals(prirora, this))
			        return;
	        }

	        ReactToTouchDownElsewhereOnWindow();
        }

        /// <summary>
        /// Virtual so subclasses can replace the reaction. The base version only clears
        /// ButtonTouched, and only when it is set.
        /// </summary>
        protected virtual void ReactToTouchDownElsewhereOnWindow()
        {
            if (ButtonTouched)
                ButtonTouched = false;
        }

        /// <summary>
        /// Only marks the press. The click itself is raised later, in OnPreviewMouseLeftButtonUp,
        /// and a disabled button is never marked.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // ReSharper disable once AnnotateNotNullTypeMember JetBrains.Annotations bug http://youtrack.jetbrains.net/issue/RSRP-425092
            if (!IsEnabled)
                return;

            // For single click, at present: Only go down and then up - extra handling for releasing it elsewhere meant it took excessive clicks to reset the LED setup settings.
            MarkTouched();
        }
        
		/// <summary>
		/// Hooks the window's TouchDown before the base handling runs. Window.GetWindow returns
		/// null when the button is not hosted in a window, so the null check skips the subscription
		/// there.
		/// </summary>
		protected override void OnPreviewTouchDown(TouchEventArgs e)
		{
			if (!ProcessUtil.ShouldHandleTouchEvents)
				return;

            var mCurWindow = Window.GetWindow(this);

            if (mCurWindow != null) // For safety during design.
                mCurWindow.TouchDown += OnMainWindowTouchDownEvent;

            base.OnPreviewTouchDown(e);
        }

		/// <summary>
		/// ParentHasScrolled is cleared before the enabled check, so every new touch, even on a
		/// disabled button, starts with no pending scroll.
		/// </summary>
		protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);

            ParentHasScrolled = false;

            // ReSharper disable once AnnotateNotNullTypeMember JetBrains.Annotations bug http://youtrack.jetbrains.net/issue/RSRP-425092
            if (!IsEnabled || !ProcessUtil.ShouldHandleTouchEvents)
                return;

            MarkTouched();
        }
        
        private void MarkTouched()
        {
            ButtonTouched = true;
        }

        /// <summary>
        /// Previews a left mouse button up event.
        /// </summary>
        /// <param name="e">The event information, see <see cref="T:System.Windows.Input.MouseButtonEventArgs" />.</param>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Some of this is done in the proper OnMouseLeftButtonUp, but that doesn't catch some actions like releasing the mouse off the button (obviously stops OnLeftButtonUp being called on Button, but it means we can get stuck touched).

            base.OnPreviewMouseLeftButtonUp(e);

            // Preview (tunnelling) runs before OnMouseLeftButtonUp clears ButtonTouched, so the
            // flag still shows whether the press began here. WasDoubleTapped must also be read
            // before lastReleaseTimestamp is overwritten below.
            if (ButtonTouched)
            {
	            if (WasDoubleTapped)
		            RaiseDoubleTapEvent();

                // Raises Click directly. OnMouseLeftButtonUp below does not call the base handler,
                // so this is the only place a mouse release produces a click.
                base.OnClick();
            }

            // Recorded on every preview release, even one that raised no click. The next
            // double-tap window is measured from here.
            lastReleaseTimestamp = Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Processes a mouse left button release.
        /// This is called in cases where the user may have dragged the mouse previously, but we don't want to do anything, so put back to normal.
        /// </summary>
        /// <param name="e">The event information; see <see cref="T:System.Windows.Input.MouseButtonEventArgs" />.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Runs after the preview handler, and only cleans up: it frees any mouse capture and
            // resets the press and scroll flags for an enabled button.
            if (Equals(e.MouseDevice.Captured, this))
                ReleaseMouseCapture();

            // ReSharper disable once AnnotateNotNullTypeMember JetBrains.Annotations bug http://youtrack.jetbrains.net/issue/RSRP-425092
            if (!IsEnabled)
                return;

            ParentHasScrolled = false;
            ButtonTouched = false;
        }

        /// <summary>
        /// Like the mouse path, this handler does not call the base handler. A touch release clicks
        /// only if the press began here and no parent scrolled during it.
        /// </summary>
        protected override void OnTouchUp(TouchEventArgs e)
        {
            // ReSharper disable once AnnotateNotNullTypeMember JetBrains.Annotations bug http://youtrack.jetbrains.net/issue/RSRP-425092
            if (!IsEnabled || !ProcessUtil.ShouldHandleTouchEvents)
                return;

            // ParentHasScrolled lets a scrolling container turn the end of a drag into a
            // non-click, even though the finger lifted over the button.
            if (ButtonTouched && !ParentHasScrolled)
            {
	            if (WasDoubleTapped)
		            RaiseDoubleTapEvent();

                base.OnClick();
            }

            // Both flags are reset after each touch release on an enabled button, so the next
            // touch starts clean. The timestamp feeds the next double-tap check.
            lastReleaseTimestamp = Stopwatch.GetTimestamp();
            ParentHasScrolled = false;
            ButtonTouched = false;
        }

        /// <summary>
        /// Converts the system double-click time from milliseconds into Stopwatch ticks.
        /// Multiplying before dividing keeps precision: for example, a frequency of 10,000,000 and
        /// 500 ms gives 5,000,000,000 / 1000 = 5,000,000 ticks.
        /// </summary>
        private static long DoubleClickTime => Stopwatch.Frequency * User32.GetDoubleClickTime() / 1000;

        /// <summary>
        /// Stopwatch timestamp of the most recent release. It starts at 0 and is written by both
        /// release handlers.
        /// </summary>
        private long lastReleaseTimestamp;

        /// <summary>
        /// True when less than one double-click time has passed since the previous release. With
        /// 5,000,000 ticks as the limit, a release 3,000,000 ticks after the last one counts as a
        /// double tap.
        /// </summary>
        private bool WasDoubleTapped => Stopwatch.GetTimestamp() - lastReleaseTimestamp < DoubleClickTime;

        // For ButtonTouch type buttons
        /// <summary>
        /// Handles the event which is raised when the mouse leaves the logical boundaries of the control.
        /// </summary>
        /// <param name="e">The event information, see <see cref="T:System.Windows.Input.MouseEventArgs" />.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Dragging the mouse off an enabled button clears the press, so releasing elsewhere
            // raises no click.
            base.OnMouseLeave(e);

            // ReSharper disable once AnnotateNotNullTypeMember JetBrains.Annotations bug http://youtrack.jetbrains.net/issue/RSRP-425092
            if (!IsEnabled)
                return;

            ButtonTouched = false;
        }

        
        // For ButtonTouch type buttons
        protected override void OnTouchLeave(TouchEventArgs e)
        {
            base.OnTouchLeave(e);
            
            // ReSharper disable once AnnotateNotNullTypeMember JetBrains.Annotations bug http://youtrack.jetbrains.net/issue/RSRP-425092
            if (!IsEnabled || !ProcessUtil.ShouldHandleTouchEvents)
                return;

            // Clears the press when the finger slides off, so a later release over the button
            // raises no click.
            ButtonTouched = false;
            
			// Removes the window TouchDown handler that OnPreviewTouchDown added. The null check
			// matches the one used when subscribing.
			var curWindow = Window.GetWindow(this);
			if (curWindow != null) // For safety during design.
                curWindow.TouchDown -= OnMainWindowTouchDownEvent;
        }

        /// <summary>
        /// Clears the press when the button becomes disabled, so that re-enabling it never leaves a
        /// stale press that the next release would turn into a click.
        /// </summary>
        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Cancel spotting the buttonup inside the button control as we're no longer inside it.
            if (!IsEnabled)
                ButtonTouched = false;
        }
    }
}
