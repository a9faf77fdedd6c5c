using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.WpfCustomControls;
using ProcessUtil = PRIRORA.UtilsLib.Platform.ProcessUtil;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Interaction logic for CommonKeyboard.xaml
    /// </summary>
    public partial class CommonKeyboard : KeyboardBase
    {
        #region Private Values
        private static CommonKeyboard s_instance;
        internal static CancelShiftHandler CancelShiftCallback;
        internal static EnabledChangedHandler RefreshCopyEnabledCallback;
        internal static EnabledChangedHandler RefreshPasteEnabledCallback;
        private bool _hasPrevFunction;
        private bool _hasNextFunction;
        /// <summary>
        /// Measures the gap between caps lock touches; the first tap after construction reads zero
        /// elapsed and so never counts as a double tap.
        /// </summary>
        private readonly Stopwatch _tapStopwatch = new Stopwatch();
        private bool _isPasswordMode;
        /// <summary>
        /// Environment.TickCount of the last double tap or double click toggle. A delayed single
        /// click within 1000 ms of it is ignored, so the clicks that make up a double click do not
        /// also toggle the state.
        /// </summary>
        private int _lastCapsLockToggleTick;
        /// <summary>
        /// True once a double tap or double click toggle has set _lastCapsLockToggleTick.
        /// </summary>
        private bool _hasCapsLockToggleTick;
        #endregion Private Values

        #region Fields and Properties

        #region Private Variables
        private Point _lastTapPoint;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("CommonKeyboard");
        /// <summary>
        /// One timer shared by every instance. A single click on caps lock only starts it, and the
        /// 200 ms wait gives a double click the chance to stop it before the single-click toggle
        /// runs.
        /// </summary>
        private static readonly DispatcherTimer s_clickWaitTimer;
        private bool _executerControlsCreated;
        private const string TitleString = "Please enter a valid value";

        #region AssignerControls

        private AutoEventAssignerControl _prevExecuterControl;
        private AutoEventAssignerControl _nextExecuterControl;

        #endregion AssignerControls
        #endregion

        #region Public Properties
        private AutoEventAssignerControl PrevExecuterControl
        {
            get { return _prevExecuterControl; }
            set { _prevExecuterControl = value; }
        }

        private AutoEventAssignerControl NextExecuterControl
        {
            get { return _nextExecuterControl; }
            set { _nextExecuterControl = value; }
        }

        internal PriroraTextBox KeyboardTextBox => NumericKeyboardDisplayUc.TransparentKeyboardTextBox;

        internal PasswordBox PasswordBox => NumericKeyboardDisplayUc.TransparentPasswordBox;

        /// <summary>
        /// Gets/sets the <see cref="CapsLockState"/> for this control.
        /// </summary>
        public CapsLockState CapsLockStatus
        {
            get { return (CapsLockState)GetValue(KeyboardWindow.CapsLockStatusProperty); }
            set { SetValue(KeyboardWindow.CapsLockStatusProperty, value); }
        }
        #endregion

        #region static constructors
        static CommonKeyboard()
        {
            if (!ProcessUtil.IsInDesignMode)
            {
                // Created only outside the designer, so in design mode the field stays null and
                // any use of it there would throw.
                s_clickWaitTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 200), DispatcherPriority.Background, mouseWaitTimer_Tick, Dispatcher.CurrentDispatcher);
            }
        }
        #endregion static constructors

        #endregion

        public CommonKeyboard()
        {
            // The static timer tick reaches the keyboard through this field, so only the most
            // recently constructed instance receives delayed clicks.
            s_instance = this;
            InitializeComponent();
            // These handlers are added to static delegates and never removed here, so every
            // constructed instance stays subscribed and stays reachable.
            CancelShiftCallback += CancelShift;
            RefreshCopyEnabledCallback += RefreshCopyEnabled;
            RefreshPasteEnabledCallback += RefreshPasteEnabled;
            // Stops a wait that an earlier instance may have started, so no pending single click
            // from that instance lands on this one.
            s_clickWaitTimer.Stop();
        }

        #region Public Delegates
        internal delegate void CancelShiftHandler();
        internal delegate void EnabledChangedHandler(bool enable);
        #endregion Public Delegates

        #region Public Custom Events

        #region SwitchKeyboard
        public static readonly RoutedEvent SwitchKeyboardEvent = EventManager.RegisterRoutedEvent("SwitchKeyboard", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CommonKeyboard));

        /// <summary>
        /// Add / Remove SwitchKeyboardEvent handler
        /// </summary>
        public event RoutedEventHandler SwitchKeyboard
        {
            add { AddHandler(SwitchKeyboardEvent, value); }
            remove { RemoveHandler(SwitchKeyboardEvent, value); }
        }

        // This method raises the SwitchKeyboard event
        private void RaiseSwitchKeyboardEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(SwitchKeyboardEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion  SwitchKeyboardEvent

        #region CapsLock
        public static readonly RoutedEvent CapsLockEvent = EventManager.RegisterRoutedEvent("CapsLock", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CommonKeyboard));

        /// <summary>
        /// Add / Remove CapsLockEvent handler
        /// </summary>
        public event RoutedEventHandler CapsLock
        {
            add { AddHandler(CapsLockEvent, value); }
            remove { RemoveHandler(CapsLockEvent, value); }
        }

        // This method raises the CapsLock event
        private void RaiseCapsLockEvent()
        {
            var newEventArgs = new RoutedEventArgs(CapsLockEvent) { Source = this };
            RaiseEvent(newEventArgs);
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "RaiseCapsLockEvent Raising CapsLockEvent with CapsLockStatus = {0}", KeyboardWindow.Instance.CapsLockStatus);
        }
        #endregion

        #region Shift
        public static readonly RoutedEvent ShiftEvent = EventManager.RegisterRoutedEvent("Shift", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CommonKeyboard));

        /// <summary>
        /// Add / Remove ShiftEvent handler
        /// </summary>
        public event RoutedEventHandler Shift
        {
            add { AddHandler(ShiftEvent, value); }
            remove { RemoveHandler(ShiftEvent, value); }
        }

        // This method raises the Shift event
        private void RaiseShiftEvent()
        {
            var newEventArgs = new RoutedEventArgs(ShiftEvent) { Source = this };
            RaiseEvent(newEventArgs);
        }
        #endregion


        #region CloseRequestedEvent

        /// <summary>
        /// Identifies the CloseRequested routed event 
        /// </summary>
        public static readonly RoutedEvent CloseRequestedEvent = EventManager.RegisterRoutedEvent("CloseRequested", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CommonKeyboard));

        /// <summary>
        /// CloseRequested event
        /// </summary>
        public event RoutedEventHandler CloseRequested
        {
            add { AddHandler(CloseRequestedEvent, value); }
            remove { RemoveHandler(CloseRequestedEvent, value); }
        }

        /// <summary>
        /// This method raises the CloseRequested event
        /// </summary>
        internal void OnOkButtonClicked()
        {
            // The title handler is removed from the field as it stands now, before the close event
            // is raised. A field that was swapped in between keeps its handler.
            PriroraTextBox titleTextBox = KeyboardWindow.Instance.GetTarget();
            if (titleTextBox != null)
            {
                titleTextBox.RemoveHandler(Context.KeyboardTitleChangedEvent, new RoutedEventHandler(UpdateKeyboardTitle));
            }

            RoutedEventArgs closeEventArgs = new RoutedEventArgs(CloseRequestedEvent);
            closeEventArgs.Source = this;
            RaiseEvent(closeEventArgs);
        }
        #endregion

        static void mouseWaitTimer_Tick(object sender, EventArgs e)
        {

            try
            {
                ThreadManager.AddAndSetDebugName("CommonKeyboard.MouseWaitTimerTick");
                // Stopped first so the tick runs once for each single click rather than repeating
                // every 200 ms.
                s_clickWaitTimer.Stop();
                var keyboard = s_instance;
                // Guards against a tick that fires before any keyboard has been constructed.
                if (s_instance == null)
                {
                    return;
                }

                keyboard.OnClickWaitElapsed();
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
        #endregion


        #region Private Methods
        #region Event Handlers
        /// <summary>
        /// Toggles straight between lock and lowercase. A pending one-shot shift is cancelled first
        /// so its state does not linger behind the lock.
        /// </summary>
        private void ProcessCapsLockDoubleTouch(object sender, TouchEventArgs e)
        {
            _lastCapsLockToggleTick = Environment.TickCount;
            _hasCapsLockToggleTick = true;
            CancelShift();
            KeyboardWindow.Instance.CapsLockStatus = KeyboardWindow.Instance.CapsLockStatus == CapsLockState.UppercaseLock
                ? CapsLockState.Lowercase
                : CapsLockState.UppercaseLock;
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "ProcessCapsLockDoubleTouch set CapsLockStatus = {0} calling RaiseCapsLockEvent", KeyboardWindow.Instance.CapsLockStatus);
            RaiseCapsLockEvent();
        }

        /// <summary>
        /// Caps Lock button "preview touched" event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void CapsLockKeyButton_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Only a second tap close in time and place is handled here. A first tap falls through
            // to the normal click, which starts the single-click wait.
            if (IsDoubleTap(e))
            {
                ProcessCapsLockDoubleTouch(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Numeric keyboard button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void NumericKeyButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseSwitchKeyboardEvent();
        }

        /// <summary>
        /// Close button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            OnOkButtonClicked();
        }

        /// <summary>
        /// Caps Lock button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void CapsLockButton_Click(object sender, RoutedEventArgs e)
        {
            // Marked handled so the click goes no further. The toggle itself happens when the
            // timer ticks, unless a double click stops it first.
            s_clickWaitTimer.Start();
            e.Handled = true;
        }

        /// <summary>
        /// Caps Lock button click double click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void CapsLockKeyButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            s_clickWaitTimer.Stop();
            e.Handled = true;
            // Records the toggle time so the click wait that may already be running cannot toggle
            // the state again straight after.
            _lastCapsLockToggleTick = Environment.TickCount;
            _hasCapsLockToggleTick = true;
            CancelShift();
            KeyboardWindow.Instance.CapsLockStatus = KeyboardWindow.Instance.CapsLockStatus == CapsLockState.UppercaseLock
                 ? CapsLockState.Lowercase
                 : CapsLockState.UppercaseLock;
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "CapsLockKeyButton_MouseDoubleClick set CapsLockStatus = {0}", KeyboardWindow.Instance.CapsLockStatus.ToString());
            RaiseCapsLockEvent();
        }

        /// <summary>
        /// Select button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleSelect();
        }

        /// <summary>
        /// Copy button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            CopyText();
        }

        /// <summary>
        /// Paste button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void PasteButton_Click(object sender, RoutedEventArgs e)
        {
            PasteText();
        }

        /// <summary>
        /// Increment button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void IncrementButton_Click(object sender, RoutedEventArgs e)
        {
            IncrementSelection();
        }

        /// <summary>
        /// Decrement button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void DecrementButton_Click(object sender, RoutedEventArgs e)
        {
            DecrementSelection();
        }

        /// <summary>
        /// Up Button button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            SelectUp();
        }

        /// <summary>
        /// Down button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            SelectDown();
        }

        /// <summary>
        /// Previous button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            GoToPrevious();
        }

        /// <summary>
        /// Next button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            GoToNext();
        }


        /// <summary>
        /// Escape button click event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void EscapeButton_Click(object sender, RoutedEventArgs e)
        {
            OnOkButtonClicked();
        }

        /// <summary>
        /// Confirm and close event.
        /// </summary>
        /// <param name="sender">Service that send the event.</param>
        /// <param name="e">Event parameter and we are handling it.</param>
        private void ConfirmClose_Click(object sender, RoutedEventArgs e)
        {
            var item = KeyboardWindow.Instance.GetOkButton();
            // Does nothing when there is no enabled field to act on, for example when two buttons
            // act at the same moment. In that case the keyboard stays open.
            if (item == null || !item.IsEnabled)
            {
                return;
            }

            KeyboardWindow.Instance.UpdateTarget();
            OnOkButtonClicked();
        }

        #endregion

        public void ToggleValuePositive()
        {
            NumericKeyboardDisplayUc.ToggleValuePositive();
        }

        public void ClearInputValue()
        {
            NumericKeyboardDisplayUc.ClearInputValue();
        }
        #region Helper Methods
        /// <summary>
        /// Compares each axis on its own, a square rather than a circle. With a threshold of 40,
        /// taps at (0,0) and (30,35) are close, and taps at (0,0) and (41,0) are not.
        /// </summary>
        private static bool AreTapsCloseInDistance(Point firstTap, Point secondTap, int threshold)
        {
            //check to see if the x-distance or the y-distance fall outside our threshold:
            Vector distance = Point.Subtract(firstTap, secondTap);
            if (distance.X * (distance.X < 0 ? -1 : 1) > threshold)
            {
                return false;
            }
            if (distance.Y * (distance.Y < 0 ? -1 : 1) > threshold)
            {
                return false;
            }

            // if their positions are close enough then we will return true to indicate so:
            return true;
        }

        /// <summary>
        /// Builds the two controls once per instance. The flag makes later calls return early, and
        /// design mode skips them altogether.
        /// </summary>
        private void CreateExecuterControls()
        {
            // optimized for design-time

            if (ProcessUtil.IsInDesignMode || _executerControlsCreated)
            {
                return;
            }

            _executerControlsCreated = true;
            PrevExecuterControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.PerAutomatic, 0, 0);
            NextExecuterControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.PerAutomatic, 0, 0);
        }

        /// <summary>
        /// This function is used to turn on or off the Prev, Next buttons
        /// and to wire an AssignerControl to/off them
        /// </summary>
        /// <param name="textBox">TextBox that requested the keyboard</param>
        /// <param name="contextType">Context of the TextBox; PrevNext shows the Prev and Next buttons</param>
        /// <param name="text">Optional text to show instead of the TextBox text</param>
        internal void SetTargetTextBox(TextBox textBox, ContextType contextType, string text = null)
        {

            CreateExecuterControls();
            PriroraTextBox keyboardTextBox = KeyboardTextBox;
            // A null text means the field's own text is used. An empty string is shown as it is.
            keyboardTextBox.Text = (text != null) ? text : textBox.Text;
            // Puts the caret after the last character so typing appends to the text.
            keyboardTextBox.CaretIndex = keyboardTextBox.Text.Length;

            var prevNextVisibility = (ContextType.PrevNext == contextType) ? Visibility.Visible : Visibility.Collapsed;
            PreviousButton.Visibility = NextButton.Visibility = prevNextVisibility;
          

            // When the field names a function, Prev and Next inject input to its control. Without
            // one they fall back to the window's own navigation. Both flags are set again on every
            // call, so a previous field's choice does not carry over.
            var previousFunction = Context.GetGoToPreviousFunctionSpecifier(textBox);
            if (previousFunction != null)
            {
                _hasPrevFunction = true;
                AssignerHelpers.AssignControlToFunction(PrevExecuterControl, previousFunction);
            }
            else
            {
                _hasPrevFunction = false;
            }

            var nextFunction = Context.GetGoToNextFunctionSpecifier(textBox);
            if (nextFunction != null)
            {
                _hasNextFunction = true;
                AssignerHelpers.AssignControlToFunction(NextExecuterControl, nextFunction);
            }
            else
            {
                _hasNextFunction = false;
            }

            if (ContextType.PrevNext == contextType)
            {
                // Handlers are added on each call for a PrevNext field. Only the one on the field
                // that is current at close time is removed, in OnOkButtonClicked.
                textBox.AddHandler(Context.KeyboardTitleChangedEvent, new RoutedEventHandler(UpdateKeyboardTitle));
            }
        }

        internal void SetPasswordMode(bool isPassword, string password)
        {
            // Stored so that RefreshCopyEnabled keeps Copy disabled while in password mode.
            _isPasswordMode = isPassword;
            PasswordBox.Password = password;

            PasswordBox.SelectAll();
            Behaviours.SetPasswordMode(KeyboardTextBox, isPassword);

            SelectButton.IsEnabled = !isPassword;
            CopyButton.IsEnabled = !isPassword;
            PasteButton.IsEnabled = !isPassword;

            // Leaving select mode when switching to a password clears the selection and keeps the
            // Select button in step, since the button has just been disabled.
            if (SelectButton.Checked && isPassword)
            {
                NumericKeyboardDisplayUc.Deselect();
                ToggleSelect();
            }
        }

        private bool IsDoubleTap(TouchEventArgs e)
        {
            Point tapPoint = e.GetTouchPoint(this).Position;
            // 40 is the largest gap on either axis, in units relative to this control, that still
            // counts as the same spot.
            bool closeInDistance = AreTapsCloseInDistance(tapPoint, _lastTapPoint, 40);
            //update the stored tap point:
            _lastTapPoint = tapPoint;
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "IsDoubleTap tapsAreCloseInDistance = {0}", closeInDistance);
            // time
            TimeSpan elapsed = _tapStopwatch.Elapsed;
            // Restarted on every tap, so three quick taps count as two double taps.
            _tapStopwatch.Restart();
            // A zero elapsed time means the stopwatch had not run before. Gaps under 300 ms count
            // as a double tap.
            bool closeInTime = elapsed != TimeSpan.Zero && elapsed < TimeSpan.FromSeconds(.300);
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "IsDoubleTap tapsAreCloseInTime = {0}", closeInTime);
            // since we are not interested in strict timing e.g. time between taps must be exactly XYZ amount of time 
            // but rather a threshold IE   less than more than an amount of time we will only do a soft check
            return (closeInDistance && closeInTime);
        }



        /// <summary>
        /// Toggles the selection mode of the display.
        /// </summary>
        private void ToggleSelect()
        {
            if (SelectButton.Checked)
            {
                NumericKeyboardDisplayUc.Deselect();
            }
            else
            {
                NumericKeyboardDisplayUc.SetSelectStartIndex();
            }
            // The flag is flipped after the display call, so each branch acts on the state as it
            // was before the toggle.
            SelectButton.Checked = !SelectButton.Checked;
        }

        private void IncrementSelection()
        {
            if (SelectButton.Checked)
            {
                NumericKeyboardDisplayUc.IncrementSelectIndex();
            }
        }

        private void DecrementSelection()
        {
            if (SelectButton.Checked)
            {
                NumericKeyboardDisplayUc.DecrementSelectIndex();
            }
        }

        private void SelectUp()
        {
            if (SelectButton.Checked)
            {
                NumericKeyboardDisplayUc.UpSelect();
            }
        }

        private void SelectDown()
        {
            if (SelectButton.Checked)
            {
                NumericKeyboardDisplayUc.DownSelect();
            }
        }

        private void CopyText()
        {
            NumericKeyboardDisplayUc.CopyToClipboard();
            // Paste is enabled once something has been copied.
            RefreshPasteEnabled(true);
        }

        private void PasteText()
        {
            NumericKeyboardDisplayUc.PasteFromClipboard();
            if (SelectButton.Checked)
            {
                // Pasting ends select mode so the later arrow buttons do not go on extending the
                // selection.
                ToggleSelect();
            }
        }

        private void GoToPrevious()
        {
            // Uses the assigned function when the field has one, otherwise the window's own
            // previous-field navigation.
            if (_hasPrevFunction)
                Navigate(PrevExecuterControl);
            else
                Navigate(true);
        }

        private void GoToNext()
        {
            if (_hasNextFunction)
            {
                Navigate(NextExecuterControl);
            }
            else
            {
                Navigate(false);
            }
        }

        private void Navigate(bool goToPrevious)
        {
            var focusedButton = KeyboardWindow.Instance.GetOkButton();

            if (focusedButton == null || !focusedButton.IsEnabled)
            {
                // this may happen if two buttons simulataneously do Prev or Next
                return;
            }

            // With no valid control to navigate to, nothing happens and the target is not
            // updated.
            if (KeyboardWindow.Instance.HasValidPrevNextControl())
            {
                KeyboardWindow.Instance.UpdateTarget();
                if (goToPrevious)
                {
                    KeyboardWindow.Instance.GoToPrevious();
                }
                else
                {
                    KeyboardWindow.Instance.GoToNext();
                }

                // Selects all of the new field's text so the next keystroke replaces it.
                NumericKeyboardDisplayUc.TransparentKeyboardTextBox.SelectAll();
            }
        }

        private void Navigate(AssignerControl executerControl)
        {
            var focusedButton = KeyboardWindow.Instance.GetOkButton();

            if (focusedButton == null || !focusedButton.IsEnabled)
            {
                // this may happen if two buttons simulataneously do Prev or Next
                return;
            }

            KeyboardWindow.Instance.UpdateTarget();
            // Sends a switch press to the assigned control instead of moving focus directly.
            // Whatever function it is wired to decides where focus goes.
            AssignerHelpers.InjectSwitchPressInputToAssignerControl(executerControl);
            NumericKeyboardDisplayUc.TransparentKeyboardTextBox.SelectAll();
        }

        internal void SetInputLanguage(System.Globalization.CultureInfo culture)
        {
            InputLanguageManager.SetInputLanguage(KeyboardTextBox, culture);
            InputLanguageManager.SetInputLanguage(PasswordBox, culture);
        }

        internal void FocusKeyboardTextBox()
        {
            KeyboardTextBox.Focus();
            KeyboardTextBox.SelectAll();
            Keyboard.Focus(KeyboardTextBox);
        }

        internal void LoadTargetText(TextBox textBox)
        {
            // Reloads the text only while all of it is selected. Once the user has started
            // editing, outside changes do not overwrite the edit. This also holds when the text is
            // empty, since a zero-length selection covers all of it.
            if (KeyboardTextBox.SelectionLength == KeyboardTextBox.Text.Length)
            {
                KeyboardTextBox.Text = textBox.Text;
                KeyboardTextBox.SelectAll();
            }
        }

        private void ToggleCapsLockState()
        {
            var capsLockState = KeyboardWindow.Instance.CapsLockStatus;
            // Lowercase becomes a one-shot shift, and either uppercase state goes back to
            // lowercase. Leaving a lock raises both events, while a change that only touches the
            // shift raises just the shift event.
            switch (capsLockState)
            {
                case CapsLockState.Lowercase:
                    KeyboardWindow.Instance.CapsLockStatus = CapsLockState.UppercaseOnce;
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "ToggleCapsLockState CapsLockStatus set to UppercaseOnce; calling RaiseShiftEvent");
                    RaiseShiftEvent();
                    break;
                case CapsLockState.UppercaseLock:
                case CapsLockState.UppercaseOnce:
                    KeyboardWindow.Instance.CapsLockStatus = CapsLockState.Lowercase;
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "ToggleCapsLockState CapsLockStatus set to Lowercase; Calling RaiseShiftEvent THEN RaiseCapsLockEvent");
                    RaiseShiftEvent();
                    RaiseCapsLockEvent();
                    break;
                default:
                    break;
            }
        }

        private void OnClickWaitElapsed()
        {
            // A delayed single click is skipped within 1000 ms of a double toggle. The subtraction
            // still works after TickCount wraps around.
            if (!_hasCapsLockToggleTick || (Environment.TickCount - _lastCapsLockToggleTick) > 1000)
            {
                ToggleCapsLockState();
            }
        }

        private void CancelShift()
        {
            // Only a one-shot shift is cancelled. A caps lock is left as it is.
            if (KeyboardWindow.Instance.CapsLockStatus == CapsLockState.UppercaseOnce)
            {
                KeyboardWindow.Instance.CapsLockStatus = CapsLockState.Lowercase;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "OnCancelShift set CapsLockStatus = {0}", KeyboardWindow.Instance.CapsLockStatus);
                RaiseShiftEvent();
            }
        }

        private void RefreshCopyEnabled(bool enable)
        {
            // Copy stays disabled in password mode whatever the caller asks for.
            CopyButton.IsEnabled = enable && !_isPasswordMode;
        }

        private void RefreshPasteEnabled(bool enable)
        {
            PasteButton.IsEnabled = enable;
        }

        internal void SetTitle(string title)
        {

            // The default title is set first and is replaced only by a title that is not null,
            // empty or whitespace.
            Title.Text = TitleString;
            if (!string.IsNullOrWhiteSpace(title))
            {
                Title.Text = title;
            }
        }

        private void UpdateKeyboardTitle(object sender, RoutedEventArgs e)
        {
            string title = Context.GetKeyboardTitle(KeyboardWindow.Instance.GetTarget());
            SetTitle(title);
        }

        #endregion
        #endregion
    }//CommonKeyboard
}
