using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Called Window but really just a stripped down Popup.
    /// </summary>
    public class PopoutWindow : Window
    {
        /// <summary>
        /// The parent for this window.
        /// </summary>
        private IPopoutWindowParent parent;

        /// <summary>
        /// The hooked parent.
        /// </summary>
        private IPopoutWindowParent hookedParent;

        /// <summary>
        /// The control that opens the details window.
        /// </summary>
        private Control detailsViewOpener;

        /// <summary>
        /// The prevent close from details view.
        /// </summary>
        private bool preventCloseFromDetailsView;

        /// <summary>
        /// If this window has been closed.
        /// </summary>
        private bool hasBeenClosed;

        /// <summary>
        /// Hides the mouse cursor while idle.
        /// </summary>
        private VanishMouseOnIdle vanishMouseWhenIdle;

        /// <summary>
        /// The rectangle horizontal offset property key.
        /// </summary>
        public static readonly DependencyPropertyKey RectangleHorizontalOffsetPropertyKey =
            DependencyProperty.RegisterReadOnly("RectangleHorizontalOffset",
                typeof (double),
                typeof (PopoutWindow),
                new PropertyMetadata(0.0));

        /// <summary>
        /// The rectangle horizontal offset property.
        /// </summary>
        public static readonly DependencyProperty RectangleHorizontalOffsetProperty = RectangleHorizontalOffsetPropertyKey.DependencyProperty;

        /// <summary>
        /// The rectangle vertical offset property key.
        /// </summary>
        public static readonly DependencyPropertyKey RectangleVerticalOffsetPropertyKey =
            DependencyProperty.RegisterReadOnly("RectangleVerticalOffset",
                typeof (double),
                typeof (PopoutWindow),
                new PropertyMetadata(0.0));

        /// <summary>
        /// The rectangle vertical offset property.
        /// </summary>
        public static readonly DependencyProperty RectangleVerticalOffsetProperty = RectangleVerticalOffsetPropertyKey.DependencyProperty;

        /// <summary>
        /// The rectangle margin property key.
        /// </summary>
        internal static readonly DependencyPropertyKey RectangleMarginPropertyKey =
            DependencyProperty.RegisterReadOnly("RectangleMargin",
                typeof (Thickness),
                typeof (PopoutWindow),
                new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// The rectangle margin property.
        /// </summary>
        public static readonly DependencyProperty RectangleMarginProperty = RectangleMarginPropertyKey.DependencyProperty;

        /// <summary>
        /// Initializes static members of the <see cref="PopoutWindow"/> class.
        /// </summary>
        static PopoutWindow()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (PopoutWindow),
                new FrameworkPropertyMetadata(typeof (PopoutWindow)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PopoutWindow"/> class.
        /// </summary>
        public PopoutWindow()
        {
            // Set before Show so HasBeenClosed reads false from the start.
            HasBeenClosed = false;
            IsTabStop = false;
            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
            AllowsTransparency = true;
            // Not activating keeps focus on the main window when the panel appears.
            ShowActivated = false;
            Closed += OnClosed;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            IsVisibleChanged += OnIsVisibleChanged;
            Height = 1;
            Width = 1;
            // A 1x1 Show then Hide creates the native window and runs Loaded once, so the parent
            // is found and hooked before the first real display.
            Show();
            Hide();
            // Set after the Show/Hide pass, so the style from resources takes over from the 1x1
            // setup.
            SetResourceReference(StyleProperty, typeof (PopoutWindow));// Style is loaded from elsewhere
            // Press-and-hold is turned off so a held touch does not bring up the right-click
            // gesture on the panel.
            Stylus.SetIsPressAndHoldEnabled(this, false);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to prevent the window from being closed via the details view interactions.
        /// </summary>
        /// <value>
        ///     <c>true</c> if to prevent the window from being closed via the details view interactions; otherwise,
        ///     <c>false</c>.
        /// </value>
        public bool PreventCloseFromDetailsView
        {
            get { return preventCloseFromDetailsView; }
            set { preventCloseFromDetailsView = value; }
        }

        /// <summary>
        /// Sets the rectangle offset.
        /// </summary>
        /// <param name="horizontalOffset">The horizontal offset.</param>
        /// <param name="verticalOffset">The vertical offset.</param>
        public void SetRectangleOffset(double horizontalOffset, double verticalOffset)
        {
            RectangleHorizontalOffset = horizontalOffset;
            RectangleVerticalOffset = verticalOffset;
            UpdateDrawingRectangle();
        }

        /// <summary>
        /// Hooks the parent's events.
        /// </summary>
        private void HookParentsEvents()
        {
            // Hooking is done only once; hookedParent is kept separately so unhooking reaches the
            // same instance even if parent is changed.
            if (parent != null && hookedParent == null)
            {
                parent.DeselectedOrMoved += ParentOnDeselectedOrMoved;
                hookedParent = parent;
            }
        }

        /// <summary>
        /// Hooks the details window's events.
        /// </summary>
        private void HookDetailsWindowsEvents()
        {
            Control detWin = parent?.DetailsView;
            // Subscribes only once; detailsViewOpener records the hooked control so UnhookEvents
            // detaches from the same one.
            if (detWin != null && detailsViewOpener == null)
            {
                detWin.IsVisibleChanged += DetailsWindow_IsVisibleChanged;
                detWin.PreviewMouseDown += ExternalWindow_PreviewMouseDown;
                detWin.PreviewTouchDown += ExternalWindow_PreviewTouchDown;
                detailsViewOpener = detWin;
            }
        }

        /// <summary>
        /// Unhooks the events.
        /// </summary>
        private void UnhookEvents()
        {
            // Both hooks are cleared on unload so the panel is not held alive by the main window's
            // events.
            if (detailsViewOpener != null)
            {
                detailsViewOpener.IsVisibleChanged -= DetailsWindow_IsVisibleChanged;
                detailsViewOpener.PreviewMouseDown -= ExternalWindow_PreviewMouseDown;
                detailsViewOpener.PreviewTouchDown -= ExternalWindow_PreviewTouchDown;
                detailsViewOpener = null;
            }
            if (hookedParent != null)
            {
                hookedParent.DeselectedOrMoved -= ParentOnDeselectedOrMoved;
                hookedParent = null;
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // While this flag is set, showing the panel does not subscribe to the details view, so
            // touching it will not hide the panel.
            if (PreventCloseFromDetailsView)
            {
                return;
            }
            // Hooking is put off until the first visibility change, because the details view may
            // not exist when the panel loads.
            HookDetailsWindowsEvents();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // FindParent runs only once; a null result leaves the panel unhooked, and it is looked
            // up again on the next Loaded.
            if (parent == null)
            {
                parent = FindParent();
                HookParentsEvents();
            }
            if (Options.Options.UsesMouseVanishOnIdle)
            {
                vanishMouseWhenIdle = new VanishMouseOnIdle(this);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            UnhookEvents();
            if (Options.Options.UsesMouseVanishOnIdle)
            {
                // This assumes the option did not change between Loaded and Unloaded; otherwise
                // the field may be null here.
                vanishMouseWhenIdle.Dispose();
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            HasBeenClosed = true;
        }

        /// <summary>
        /// Gets a value indicating whether this window has been closed.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this window has been closed; otherwise, <c>false</c>.
        /// </value>
        public bool HasBeenClosed
        {
            get { return hasBeenClosed; }
            private set { hasBeenClosed = value; }
        }

        /// <inheritdoc />
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so both
            // must be checked.
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                // Block alt + F4
                e.Handled = true;
            }
        }

        /// <inheritdoc />
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // This is handled before the base call as well, so no base handling sees Alt+F4 as
            // unhandled.
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                // Block alt + F4
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Gets or sets the rectangle horizontal offset.
        /// </summary>
        /// <value>
        /// The rectangle horizontal offset.
        /// </value>
        public double RectangleHorizontalOffset
        {
            get { return (double) GetValue(RectangleHorizontalOffsetProperty); }
            private set { SetValue(RectangleHorizontalOffsetPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the rectangle vertical offset.
        /// </summary>
        /// <value>
        /// The rectangle vertical offset.
        /// </value>
        public double RectangleVerticalOffset
        {
            get { return (double) GetValue(RectangleVerticalOffsetProperty); }
            private set { SetValue(RectangleVerticalOffsetPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the rectangle margin.
        /// </summary>
        /// <value>
        /// The rectangle margin.
        /// </value>
        public Thickness RectangleMargin
        {
            get { return (Thickness) GetValue(RectangleMarginProperty); }
            private set { SetValue(RectangleMarginPropertyKey, value); }
        }

        /// <summary>
        /// Updates the drawing rectangle.
        /// </summary>
        private void UpdateDrawingRectangle()
        {
            double contentWidth = 0;
            var element = Content as FrameworkElement;
            if (element != null)
            {
                contentWidth = element.ActualWidth;
            }
            HorizontalAlignment horizontalAlignment = HorizontalContentAlignment;
            // When alignment is Right or anything else not listed, the margin is the full content
            // width.
            double margin = contentWidth;
            if (horizontalAlignment == HorizontalAlignment.Left)
            {
                margin = -ActualWidth;
            }
            else if ((horizontalAlignment == HorizontalAlignment.Center) || (horizontalAlignment == HorizontalAlignment.Stretch))
            {
                // Centers the box: with ActualWidth 200 and content 80, the margin is -60.
                margin = -((ActualWidth - contentWidth) / 2);
            }

            double verticalOffset = RectangleVerticalOffset;
            // A zero offset keeps no extra gap; a non-zero one is pushed 4 units further out in
            // its own direction, e.g. -10 becomes -14 and 10 becomes 14.
            if (verticalOffset < 0)
            {
                verticalOffset -= 4; // add more margin to the box when the details are below the circle.
            }
            else if (verticalOffset > 0)
            {
                verticalOffset += 4;
            }
            RectangleMargin = new Thickness(RectangleHorizontalOffset + margin, verticalOffset, 0, 0);
        }

        /// <summary>
        /// Handles the OnDeselectedOrMoved event of the Parent control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void ParentOnDeselectedOrMoved(object sender, EventArgs eventArgs)
        {
            if (IsVisible)
            {
                // Hidden rather than closed, so the window can be shown again without being
                // rebuilt.
                Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the ExternalWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void ExternalWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Visible();
        }

        /// <summary>
        /// Handles the PreviewTouchDown event of the ExternalWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TouchEventArgs" /> instance containing the event data.</param>
        private void ExternalWindow_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            Visible();
        }

        /// <summary>
        /// Wrapper to set visible.
        /// </summary>
        private void Visible()
        {
            // Hides only when both the details view and this panel are showing, so a click that
            // closes the details view leaves the panel alone.
            if (parent.DetailsView.IsVisible && IsVisible)
            {
                Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Handles the IsVisibleChanged event of the DetailsWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private void DetailsWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Visible();
        }

        /// <summary>
        /// Finds the parent of this window, which is the main application window.
        /// </summary>
        /// <returns>The main window as a popout window parent, or <c>null</c>.</returns>
        private IPopoutWindowParent FindParent()
        {
            // Returns null when the main window does not implement the interface, and then no
            // parent events are hooked.
            return Application.Current.MainWindow as IPopoutWindowParent;
        }
    }
}
