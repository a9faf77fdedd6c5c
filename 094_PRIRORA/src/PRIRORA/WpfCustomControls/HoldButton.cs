/*
 * Tells a short press from a press-and-hold for mouse input, and for touch when the process
 * handles touch events, and reports each outcome as a routed event. A press starts a 100 ms
 * polling timer. Once the time held passes the configured hold duration, the button becomes held
 * and then does one of two things: it flashes (HoldOnly or NoMenu), or it cancels the press and
 * opens a two-item menu offering the press and hold actions. On release, handleRelease reads the
 * shared flags m_holdEvent, m_pressIsActive and m_pressReleaseEvent to choose between HoldReleased
 * and PressReleased, then resetButtonInternalState clears them. Sliding off the button, or
 * touching elsewhere in the window, instead resets the state and raises Released. Order matters:
 * the preview up handlers capture press state before handleRelease reads it, and the menu must be
 * closed before handleRelease will act.
 */
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Point = System.Windows.Point;

namespace PRIRORA.WpfCustomControls {
    /// <summary>
    /// This button has three different visual and control states that it can have applied to it,
    /// and it is intended that different actions take place depending on the state.  The system is
    /// essentially compatible with all use cases so that it can be switched over to by its users.
    /// 
    /// (1) Default State
    /// (2) Contextual State
    ///         a change to a ContextMenu replaces the default
    /// (3) Held State:
    ///         (a) Default state:  The first/original/default content is what shows up
    ///         (b) Held Content is what shows up given that the user has held the button object
    ///             at least as long as it takes for the system to recognize that the press has
    ///             transitioned to a hold.
    /// 
    /// </summary>
    public class HoldButton : PriroraButton {
        #region Constants

        /// <summary>
        /// Minimum seconds between Flash flips while held in HoldOnly or NoMenu mode; with 100 ms
        /// ticks, a flip lands on the first tick after 0.2 s has passed.
        /// </summary>
        private const double FlashOnOffTransitionTimeSeconds = 0.2;

        #endregion //Constants

        /// <summary>
        /// Polls every 100 ms while a press is in progress, driving both hold detection and
        /// flashing; every reset switches it off.
        /// </summary>
        private readonly DispatcherTimer holdTimer;

        #region Private Data Members

        /// <summary>
        /// Stopwatch tick count at the latest press, compared with the hold duration on each timer
        /// tick.
        /// </summary>
        private long timeIsPressedDown = Stopwatch.GetTimestamp();
        /// <summary>
        /// Stopwatch tick count of the last Flash flip, used to pace the flashing.
        /// </summary>
        private long lastToggleFlash = Stopwatch.GetTimestamp();

        #region HoldEvent Member

        /// <summary>
        /// True when the current gesture should end as a hold. It is set by hold detection, by the
        /// hold menu item, or when a held press ends, and handleRelease reads and then clears it.
        /// </summary>
        private bool m_holdEvent;

        #endregion //HoldEvent Member

        #region PressReleaseEvent Member

        /// <summary>
        /// Set only by the menu item handlers, so a press chosen from the menu can raise
        /// PressReleased whatever m_pressIsActive holds.
        /// </summary>
        private bool m_pressReleaseEvent;

        #endregion //PressReleaseEvent Member

        #region PressIsActive Member

        /// <summary>
        /// ButtonTouched as captured in the preview up handlers, before handleRelease decides
        /// whether a plain press was completed.
        /// </summary>
        private bool m_pressIsActive;

        #endregion //PressIsActive Member

        #region CachedTouchContextMenu Member

        /// <summary>
        /// Built once and reused; it is attached as ContextMenu only while shown, because its
        /// Closed handler clears ContextMenu again.
        /// </summary>
        private TouchContextMenu m_cachedTouchContextMenu;

        #endregion //CachedTouchContextMenu Member

        #endregion //Private Data Members

        #region Dependency Property Definitions

        public static readonly DependencyProperty DefaultContentProperty;

        public static readonly DependencyProperty FlashProperty;

        public static readonly DependencyProperty HeldContentProperty;

        public static readonly DependencyProperty HoldIsEnabledProperty;

        public static readonly DependencyProperty HoldOnlyProperty;

        public static readonly DependencyProperty NoMenuProperty;

        public static readonly DependencyProperty ForceHoldPopoutSymbolProperty;

        public static readonly DependencyProperty HideClockFigureSymbolProperty;

        public static readonly DependencyProperty AlternativeClockFigureSymbolStyleProperty;

        public static readonly DependencyProperty UseAlternativeClockFigureSymbolProperty;

        public static readonly DependencyProperty IsHeldProperty;

        public static readonly DependencyProperty UsesShortPressProperty;

        #endregion //Dependency Property Definitions

        #region RoutedEvent Definitions

        public static readonly RoutedEvent PrePressedEvent;

        public static readonly RoutedEvent PreHeldEvent;

        public static readonly RoutedEvent PressReleasedEvent;

        public static readonly RoutedEvent HoldReleasedEvent;

        public static readonly RoutedEvent ReleasedEvent;

        #endregion //RoutedEvent Definitions

        #region Construction

        /// <summary>
        /// Mouse and touch input both feed the same handlePress and handleRelease pair, so every
        /// later decision is shared between the two input kinds.
        /// </summary>
        public HoldButton() {
            // Created disabled, and handlePress turns it on; the 100 ms interval sets how finely
            // hold time and flashing are measured.
            holdTimer =
    new DispatcherTimer {
        Interval = TimeSpan.FromMilliseconds( 100 ),
        IsEnabled = false
    };
            holdTimer.Tick += HoldTimerTick;

            MouseLeftButtonDown +=
                ( o, a ) =>
                    handlePress();

            MouseLeftButtonUp +=
                ( o, a ) =>
                    handleRelease();

            if ( ProcessUtil.ShouldHandleTouchEvents ) {
                TouchDown +=
                    ( o, a ) =>
                        handlePress();

                TouchUp +=
                    ( o, a ) =>
                        handleRelease();

            }

            // The menu is built on Loaded because HoldOnly and NoMenu may not yet hold their XAML
            // values while the constructor runs.
            Loaded += HoldButton_Loaded;
        }

        static HoldButton() {

            DefaultContentProperty =
                DependencyProperty.Register(
                    "DefaultContent",
                    typeof( object ),
                    typeof( HoldButton ) );

            FlashProperty =
                DependencyProperty.Register(
                    "Flash",
                    typeof( bool ),
                    typeof( HoldButton ),
                    new UIPropertyMetadata(false));

            HeldContentProperty =
                DependencyProperty.Register(
                    "HeldContent",
                    typeof( object ),
                    typeof( HoldButton ) );

            // Defaults to true, so hold actions are available unless turned off.
            HoldIsEnabledProperty =
                DependencyProperty.Register(
                    "HoldIsEnabled",
                    typeof( bool ),
                    typeof( HoldButton ),
                    new PropertyMetadata( true ) );

            // The change callbacks route to virtual methods that are empty here, so subclasses can
            // react to these properties.
            HoldOnlyProperty =
                DependencyProperty.Register(
                    "HoldOnly",
                    typeof( bool ),
                    typeof( HoldButton ),
                    new UIPropertyMetadata(false, (s,a) => ((HoldButton)s).OnHoldOnlyPropertyChanged(a)));

            NoMenuProperty =
                DependencyProperty.Register(
                    "NoMenu",
                    typeof( bool ),
                    typeof( HoldButton ),
                    new UIPropertyMetadata(false, (s,a) => ((HoldButton)s).OnNoMenuPropertyChanged(a)));

            ForceHoldPopoutSymbolProperty =
                DependencyProperty.Register(
                    "ForceHoldPopoutSymbol",
                    typeof( bool ),
                    typeof( HoldButton ),
                    new UIPropertyMetadata(false, (s,a) => ((HoldButton)s).OnForceHoldPopoutSymbolPropertyChanged(a)));

            HideClockFigureSymbolProperty =
                DependencyProperty.Register(
                    "HideClockFigureSymbol",
                    typeof( bool ),
                    typeof( HoldButton ),
                    new PropertyMetadata(false));

            AlternativeClockFigureSymbolStyleProperty =
                DependencyProperty.Register(
                    "AlternativeClockFigureSymbolStyle",
                    typeof( Style ),
                    typeof( HoldButton ),
                    new PropertyMetadata(null));

            UseAlternativeClockFigureSymbolProperty =
                DependencyProperty.Register(
                    "UseAlternativeClockFigureSymbol",
                    typeof( bool ),
                    typeof( HoldButton ),
                    new PropertyMetadata(false));

            IsHeldProperty =
                DependencyProperty.Register(
                    "IsHeld",
                    typeof( bool ),
                    typeof( HoldButton ),
                    new UIPropertyMetadata(false));

            UsesShortPressProperty =
                DependencyProperty.Register(
                    nameof( UsesShortPress ),
                    typeof( bool ),
                    typeof( HoldButton ),
                    new PropertyMetadata(false));

            #region PrePressedEvent

            // All five events bubble and use a plain RoutedEventHandler, so ancestors of the
            // button can handle any of them.
            PrePressedEvent =
                EventManager.RegisterRoutedEvent(
                    "PrePressed",
                    RoutingStrategy.Bubble,
                    typeof( RoutedEventHandler ),
                    typeof( HoldButton ) );

            #endregion //PrePressedEvent

            #region PreHeldEvent

            PreHeldEvent =
                EventManager.RegisterRoutedEvent(
                    "PreHeld",
                    RoutingStrategy.Bubble,
                    typeof( RoutedEventHandler ),
                    typeof( HoldButton ) );

            #endregion //PreHeldEvent

            #region PressReleasedEvent

            PressReleasedEvent =
                EventManager.RegisterRoutedEvent(
                    "PressReleased",
                    RoutingStrategy.Bubble,
                    typeof( RoutedEventHandler ),
                    typeof( HoldButton ) );

            #endregion //PressReleasedEvent

            #region HoldReleasedEvent

            HoldReleasedEvent =
                EventManager.RegisterRoutedEvent(
                    "HoldReleased",
                    RoutingStrategy.Bubble,
                    typeof( RoutedEventHandler ),
                    typeof( HoldButton ) );

            #endregion //HoldReleasedEvent

            #region ReleasedEvent

            ReleasedEvent =
                EventManager.RegisterRoutedEvent(
                    "Released",
                    RoutingStrategy.Bubble,
                    typeof( RoutedEventHandler ),
                    typeof( HoldButton ) );

            #endregion //ReleasedEvent

            // Makes the control look up a style keyed by HoldButton rather than reusing its base
            // class style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(HoldButton),
                new FrameworkPropertyMetadata( typeof(HoldButton) ));

        }

        /// <summary>
        /// Menu building is skipped in HoldOnly or NoMenu mode, which flash instead;
        /// configureAndRaiseTouchContextMenu still builds the menu on demand if it is ever reached
        /// without one.
        /// </summary>
        private void HoldButton_Loaded( object sender, RoutedEventArgs e ) {

            if ( !HoldOnly && !NoMenu ) {

                setupCachedTouchContextMenu();

            }

        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Builds two items. The PRESS item's header is bound to DefaultContent. The PRESS-HOLD
        /// item's header is bound to HeldContent, and that item is enabled only while HoldIsEnabled
        /// is true. Both items end the gesture through the same release handlers.
        /// </summary>
        private void setupCachedTouchContextMenu() {

            m_cachedTouchContextMenu = new TouchContextMenu();

            var pressMenuItem =
                new MenuItem {
                    Tag = "PRESS"
                };

            var defaultContentBinding = new Binding {
                Source = this,
                Path = new PropertyPath( DefaultContentProperty )
            };

            pressMenuItem.SetBinding(
                HeaderedItemsControl.HeaderProperty,
                defaultContentBinding );

            pressMenuItem.Click += pressMenuItem_Click;

            // A preview handler, so this runs in the tunneling phase before the menu item's own
            // mouse up handling.
            pressMenuItem.PreviewMouseLeftButtonUp += menuItem_MouseLeftButtonUp;

            if ( ProcessUtil.ShouldHandleTouchEvents ) {

                pressMenuItem.TouchUp += menuItem_TouchUp;

            }

            m_cachedTouchContextMenu.Items.Add( pressMenuItem );

            var holdContentMenuItem =
                new MenuItem {
                    Tag = "PRESS-HOLD"
                };

            var holdContentBinding = new Binding {
                Source = this,
                Path = new PropertyPath( HeldContentProperty )
            };

            holdContentMenuItem.SetBinding(
                HeaderedItemsControl.HeaderProperty,
                holdContentBinding );

            var holdEnabledBinding = new Binding {
                Source = this,
                Path = new PropertyPath( HoldIsEnabledProperty )
            };

            holdContentMenuItem.SetBinding(
                IsEnabledProperty,
                holdEnabledBinding );

            holdContentMenuItem.PreviewMouseLeftButtonUp += menuItem_MouseLeftButtonUp;

            if ( ProcessUtil.ShouldHandleTouchEvents ) {

                holdContentMenuItem.TouchUp += menuItem_TouchUp;

            }

            m_cachedTouchContextMenu.Items.Add( holdContentMenuItem );

            // However the menu closes, it is detached from the button, so it appears only when a
            // hold opens it.
            m_cachedTouchContextMenu.Closed += preConfiguredContextMenuClosed;

        }

        private void preConfiguredContextMenuClosed( object sender, RoutedEventArgs e ) {

            ContextMenu = null;
        }

        /// <summary>
        /// The menu is closed before handleRelease is called, because handleRelease returns early
        /// while the menu is open.
        /// </summary>
        private void menuItem_MouseLeftButtonUp( object sender, MouseButtonEventArgs e ) {

            var menuItem = sender as MenuItem;

            if ( ReferenceEquals( menuItem, null ) ) {
                return;
            }

            // Only the PRESS-HOLD item marks a hold; any other item falls through to the press
            // branch of handleRelease.
            if ( ( menuItem.Tag as string ) == "PRESS-HOLD" ) {

                m_holdEvent = true;

            }

            m_cachedTouchContextMenu.IsOpen = false;

            // Makes the press branch of handleRelease raise PressReleased regardless of the
            // m_pressIsActive value.
            m_pressReleaseEvent = true;

            handleRelease();

        }

        private void menuItem_TouchUp( object sender, TouchEventArgs e ) {

            var menuItem = sender as MenuItem;

            if ( ReferenceEquals( menuItem, null ) ) {
                return;
            }

            // Touch finds the hold item by comparing its header with HeldContent by reference,
            // which matches because that header is bound to HeldContent.
            if ( menuItem.Header == HeldContent ) {

                m_holdEvent = true;

            }

            m_cachedTouchContextMenu.IsOpen = false;

            m_pressReleaseEvent = true;

            handleRelease();

        }

        /// <summary>
        ///
        /// IMPORTANT:  Adding the click event seems to make the context menu go away properly;  removing this handler seems
        /// to cause the menu also to go away, but the press does not get properly handled (e.g., the down-action part happens,
        /// but the up-action part doesn't).
        /// 
        /// And Removing this whole handler causes strange down-action behavior on the HoldButton (typically when just a PRESS)
        /// event is trying to be done;  e.g., the session starts off thinking that it is part of just a press action, then when
        /// the same control is moused-over again, the mouse-button is still pressed down, which starts being handled as if it
        /// is a PRESS-HOLD event.  Curious.
        /// 
        /// </summary>
        private void pressMenuItem_Click( object sender, RoutedEventArgs e ) {
            // Raised with this button as its source, so Click handlers on the HoldButton itself
            // run for a press chosen from the menu.
            RaiseEvent( new RoutedEventArgs( ButtonBase.ClickEvent, this ) );
        }

        /// <summary>
        /// Opens the cached menu to the left of the button, building it first if Loaded skipped
        /// that step.
        /// </summary>
        private void configureAndRaiseTouchContextMenu() {

            if ( m_cachedTouchContextMenu == null ) {

                setupCachedTouchContextMenu();

            }

            // An already open menu is closed first, so the IsOpen assignment below reopens it with
            // the new placement.
            if ( m_cachedTouchContextMenu.IsOpen ) {

                m_cachedTouchContextMenu.IsOpen = false;

            }

            // Attached to the button only while shown; the Closed handler sets ContextMenu back to
            // null.
            ContextMenu = m_cachedTouchContextMenu;

            m_cachedTouchContextMenu.PlacementTarget = this;
            m_cachedTouchContextMenu.Placement = PlacementMode.Left;
            m_cachedTouchContextMenu.IsOpen = true;
        }

        #endregion //Private Helper Methods

        #region Public Properties

        /// <summary>
        /// The Object that shows up when the button (this) is not held
        /// </summary>
        public object DefaultContent {
            get { return GetValue( DefaultContentProperty ); }
            set { SetValue( DefaultContentProperty, value ); }
        }

        public bool Flash {
            get { return (bool)GetValue( FlashProperty ); }
            set {
                SetValue( FlashProperty, value );
            }
        }

        /// <summary>
        /// The Object that shows up when the button (this) is held
        /// </summary>
        public object HeldContent {
            get { return GetValue( HeldContentProperty ); }
            set { SetValue( HeldContentProperty, value ); }
        }

        /// <summary>
        /// Whether the action associated with the HeldContent should be available or not
        /// </summary>
        public bool HoldIsEnabled {
            get { return (bool)GetValue( HoldIsEnabledProperty ); }
            set { SetValue( HoldIsEnabledProperty, value ); }
        }

        protected virtual void OnHoldOnlyPropertyChanged(
            DependencyPropertyChangedEventArgs args ) {

        }

        /// <summary>
        /// This is a no-touch, button mode.  Press-and-hold actions only.
        /// </summary>
        public bool HoldOnly {
            get { return (bool)GetValue( HoldOnlyProperty ); }
            set { SetValue( HoldOnlyProperty, value ); }
        }

        protected virtual void OnNoMenuPropertyChanged(
            DependencyPropertyChangedEventArgs args ) {

        }

        /// <summary>
        /// When enabled, there will be no ContextMenu, so Pressing will immediately
        /// execute the PressReleasedEvent handler, and Holding will also immediately
        /// execute the HoldReleasedEvent handler.
        /// </summary>
        public bool NoMenu {
            get { return (bool)GetValue( NoMenuProperty ); }
            set { SetValue( NoMenuProperty, value ); }
        }

        protected virtual void OnForceHoldPopoutSymbolPropertyChanged(
            DependencyPropertyChangedEventArgs args ) {

        }

        public bool ForceHoldPopoutSymbol {
            get { return (bool)GetValue( ForceHoldPopoutSymbolProperty ); }
            set { SetValue( ForceHoldPopoutSymbolProperty, value ); }
        }

        /// <summary>
        /// By default the clock figure is used, which shows the user that this button is a HoldButton, and they get
        /// additional action capabilities by pressing and holding of pressing.  Some applications will want to turn this
        /// off, and can use the AlternativeClockFigureSymnbolStyle to show an alternative figure symbol instead.
        /// 
        /// NOTE: This is overriden by the HoldOnly property, in which case the clock symbol is never shown
        /// </summary>
        public bool HideClockFigureSymbol {
            get { return (bool)GetValue( HideClockFigureSymbolProperty ); }
            set { SetValue( HideClockFigureSymbolProperty, value ); }
        }

        /// <summary>
        /// Style for the alternative figure symbol, which is enabled ("visible") when the DefaultHoldButtonControlTemplate symbol is hidden,
        /// and the AlternativeClockFigureSymbolStyle property value is non-null.
        /// 
        /// Without this value not specified, if the HoldButton is set to not show the clock for hold indication then it will
        /// be hidden, but when pressed, that's all that will be shown.
        /// </summary>
        public Style AlternativeClockFigureSymbolStyle {
            get { return (Style)GetValue( AlternativeClockFigureSymbolStyleProperty ); }
            set { SetValue( AlternativeClockFigureSymbolStyleProperty, value ); }
        }

        public bool UseAlternativeClockFigureSymbol {
            get { return (bool)GetValue( UseAlternativeClockFigureSymbolProperty ); }
            set { SetValue( UseAlternativeClockFigureSymbolProperty, value ); }
        }

        /// <summary>
        /// True from hold detection until a reset or the end of the press; only this class
        /// hierarchy can set it.
        /// </summary>
        public bool IsHeld {
            get { return (bool)GetValue( IsHeldProperty ); }
            protected set { SetValue( IsHeldProperty, value ); }
        }

        /// <summary>
        /// Together with HoldOnly, every release is reported as a hold release, even one shorter
        /// than the hold duration.
        /// </summary>
        public bool UsesShortPress {
            get { return (bool)GetValue( UsesShortPressProperty ); }
            set { SetValue( UsesShortPressProperty, value ); }
        }

        #endregion //Public Properties

        #region Routed Event Usage

        public event RoutedEventHandler PrePressed {
            add {
                AddHandler( PrePressedEvent, value );
            }
            remove {
                RemoveHandler( PrePressedEvent, value );
            }
        }

        private void raisePrePressedEvent() {

            RaiseEvent(
                new RoutedEventArgs( PrePressedEvent ) {
                    Source = this
                } );
        }

        public event RoutedEventHandler PreHeld {
            add {
                AddHandler(PreHeldEvent, value);
            }
            remove {
                RemoveHandler(PreHeldEvent, value);
            }
        }

        private void raisePreHeldEvent() {

            RaiseEvent(
                new RoutedEventArgs( PreHeldEvent ) {
                    Source = this
                } );
        }

        public event RoutedEventHandler PressReleased {
            add {
                AddHandler( PressReleasedEvent, value );
            }
            remove {
                RemoveHandler( PressReleasedEvent, value );
            }
        }

        private void onPressReleased() {

            RaiseEvent(
                new RoutedEventArgs(PressReleasedEvent) {
                    Source = this
                } );
        }

        public event RoutedEventHandler HoldReleased {
            add {
                AddHandler(HoldReleasedEvent, value);
            }
            remove {
                RemoveHandler(HoldReleasedEvent, value);
            }
        }

        private void onHoldReleased() {

            RaiseEvent(
                new RoutedEventArgs(HoldReleasedEvent) {
                    Source = this
                } );
        }

        public event RoutedEventHandler Released {
            add {
                AddHandler(ReleasedEvent, value);
            }
            remove {
                RemoveHandler(ReleasedEvent, value);
            }
        }

        private void onReleased() {

            RaiseEvent(
                new RoutedEventArgs(ReleasedEvent) {
                    Source = this
                } );
        }

        #endregion //Routed Event Usage

        #region Overridden Methods
        /// <summary>
        /// [Inherited from ButtonBase]
        /// 
        /// This event gets triggered on left mouse down, left mouse up, and keyboard space key.  For keyboard enter (return) key,
        /// OnCLick will be called directly from ButtonBase.
        /// </summary>
        protected override void OnIsPressedChanged(
            DependencyPropertyChangedEventArgs e ) {

            base.OnIsPressedChanged( e );

            var isPressed =
                (bool)e.NewValue;

            // When the press ends while held, for example through the space key, the timer stops
            // and the flags turn the coming release into a hold release. A press that ends before
            // a hold was detected only stops the timer.
            if ( ButtonTouched && !isPressed ) {

                holdTimer.IsEnabled = false;

                if ( IsHeld ) {

                    IsHeld = false;

                    Flash = false;

                    // Marks the gesture as a hold, so handleRelease raises HoldReleased even
                    // though IsHeld was just cleared.
                    m_holdEvent = true;

                }

            }

        }

        /// <summary>
        /// ButtonTouched is read before the base handler runs, so it reflects whether a press was
        /// in progress on entry.
        /// </summary>
        protected override void OnMouseLeave( MouseEventArgs e ) {

            var originalIsPressed =
                ButtonTouched;

            base.OnMouseLeave( e );

            if ( originalIsPressed ) {

                // Leaving mid-press cancels the gesture: state is reset and Released is raised,
                // with neither PressReleased nor HoldReleased.
                handleSlideOffOfHoldButton();

            }

        }

        protected override void OnTouchLeave(
            TouchEventArgs e ) {

            if ( !ProcessUtil.ShouldHandleTouchEvents ) {
                return;
            }

            var originalIsPressed =
                ButtonTouched;

            base.OnTouchLeave(e);

            if (originalIsPressed) {

                handleSlideOffOfHoldButton();

            }
        }

        protected override void OnPreviewTouchUp(
            TouchEventArgs e ) {

            // Captured in the tunneling preview phase, so the value is stored before the bubbling
            // TouchUp handler calls handleRelease.
            base.OnPreviewTouchUp(e);

            if (!ProcessUtil.ShouldHandleTouchEvents) {
                return;
            }

            m_pressIsActive =
                ButtonTouched;

        }

        protected override void OnPreviewMouseUp(
            MouseButtonEventArgs e ) {

            base.OnPreviewMouseUp( e );

            // Same capture for the mouse, ahead of the MouseLeftButtonUp handler that calls
            // handleRelease.
            m_pressIsActive =
                ButtonTouched;

        }

        /// <summary>
        /// A touch elsewhere in the window resets the state and raises Released, as sliding off
        /// does, but it does so without first checking ButtonTouched.
        /// </summary>
        protected override void ReactToTouchDownElsewhereOnWindow() {

            base.ReactToTouchDownElsewhereOnWindow();

            handleSlideOffOfHoldButton();

        }

        /// <summary>
        /// Before a hold, each tick checks the elapsed time; after a hold, each tick flashes the
        /// button and watches for it becoming disabled.
        /// </summary>
        private void HoldTimerTick( object sender, EventArgs e ) {

            if ( !IsHeld ) {

                // PressHoldDuration is read as milliseconds. With a duration of 500 and a
                // frequency of 10,000,000 ticks per second, the threshold is 5,000,000 ticks, so
                // the hold starts on the first tick after half a second.
                if ( Stopwatch.GetTimestamp() - timeIsPressedDown >
                     Stopwatch.Frequency * MouseTouchSettings.PressHoldDuration / 1e3
                    ) {

                    initiateHoldMechanism();

                }

            }
            else {

                // Flashing happens only in modes without the menu. In menu mode with hold enabled,
                // the timer is already stopped when the menu opens.
                if ( HoldOnly || NoMenu ) {

                    if ( HoldIsEnabled &&
                         Stopwatch.GetTimestamp() - lastToggleFlash >
                         Stopwatch.Frequency * FlashOnOffTransitionTimeSeconds ) {

                        lastToggleFlash = Stopwatch.GetTimestamp();

                        Flash = !Flash;

                    }

                }

                // Disabling the button mid-hold abandons the gesture without raising any release
                // event.
                if ( !IsEnabled ) {

                    resetButtonInternalState();

                }

            }

        }

        /// <summary>
        /// Starts a gesture: any stale hold flag is cleared before PrePressed is raised and timing
        /// begins.
        /// </summary>
        private void handlePress() {

            m_holdEvent = false;

            raisePrePressedEvent();

            timeIsPressedDown = Stopwatch.GetTimestamp();

            holdTimer.IsEnabled = true;

        }

        /// <summary>
        /// IsHeld and m_holdEvent are set even when HoldIsEnabled is false, so the release still
        /// takes the hold branch, which then raises nothing.
        /// </summary>
        private void initiateHoldMechanism() {

            if ( HoldIsEnabled ) {

                raisePreHeldEvent();

            }

            m_holdEvent = true;

            IsHeld = true;

            if ( HoldIsEnabled ) {

                if ( HoldOnly || NoMenu ) {

                    lastToggleFlash = Stopwatch.GetTimestamp();

                    Flash = true;

                }
                else {

                    // In menu mode the held state is reset and Released is raised before the menu
                    // opens; which menu item is released on decides the final outcome.
                    handleSlideOffOfHoldButton();

                    configureAndRaiseTouchContextMenu();

                }

            }

        }


        /// <summary>
        /// Ends a gesture by raising at most one of HoldReleased or PressReleased, then resets.
        /// </summary>
        private void handleRelease() {

            // While the menu is open, the release of the press that opened it is ignored; the menu
            // item handlers close the menu and then call back here.
            if ( m_cachedTouchContextMenu != null &&
                 m_cachedTouchContextMenu.IsOpen ) {

                return;

            }

            // The hold branch is taken for a recorded hold, or for any release when UsesShortPress
            // and HoldOnly are both set.
            if ( m_holdEvent ||
                 ( UsesShortPress && HoldOnly ) ) {

                m_holdEvent = false;

                if ( HoldIsEnabled ) {

                    onHoldReleased();

                }

            }
            else if ( !HoldOnly ) {

                // In HoldOnly mode a short press raises nothing. Otherwise PressReleased needs
                // either the press captured on preview up or a press chosen from the menu.
                if ( m_pressIsActive ||
                     m_pressReleaseEvent ) {

                    onPressReleased();

                }

            }

            // Reached on every path except the open-menu early return.
            resetButtonInternalState();

        }

        /// <summary>
        /// Shared cancel path for leaving the button, touching elsewhere in the window and opening
        /// the menu.
        /// </summary>
        private void handleSlideOffOfHoldButton() {

            resetButtonInternalState();

            onReleased();

        }

        /// <summary>
        /// Returns all three flags, IsHeld, Flash and the timer to their idle values without
        /// raising any event; the timestamps are left as they are.
        /// </summary>
        private void resetButtonInternalState() {

            m_holdEvent = false;

            IsHeld = false;

            holdTimer.IsEnabled = false;

            Flash = false;

            m_pressIsActive = false;

            m_pressReleaseEvent = false;
        }

        #endregion //Overridden Methods
    }
}
