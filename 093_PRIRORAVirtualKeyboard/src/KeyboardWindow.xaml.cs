/*
 * An on-screen keyboard shared by the whole application through one instance. Init creates it and
 * registers class handlers so that a double tap or double click on any editable PriroraTextBox
 * opens it against that box. Opening copies the target's binding path, converter and validation
 * rules onto the keyboard's own text box. It then picks a key layout from the box's character set,
 * places the window beside the control or centred, and turns off hit testing on the other windows.
 * Accepting writes the text back to the target and raises PreviewTextInput on it. Both accept and
 * cancel go through HideKeyboard, which detaches the target, restores the other windows and raises
 * KeyboardClosed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Win32API = PRIRORA.Utils.NativeInterop.Win32.User32;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.GUIUtils;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.GUIUtils.Validation;
using PRIRORA.NetworkTypes;
using PRIRORA.VirtualKeyboard.Data;
using PRIRORA.WpfCustomControls;
using PRIRORA.WpfCustomControls.Modification;



namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Interaction logic for KeyboardWindow.xaml
    /// </summary>
    public partial class KeyboardWindow : AppMenuWindow
    {
        #region Class-Constructor

        /// <summary>
        /// Trace source for clipboard failures, binding failures, positioning steps and close
        /// notifications.
        /// </summary>
        private static readonly GuiSeverityTraceSource s_trace = new GuiSeverityTraceSource("KeyboardWindow");

        /// <summary>
        /// Id to indicate keyboard input language network function
        /// </summary>
        public static readonly NetworkFunctionId
            StandardKeyboardInputLanguageId =
                new NetworkFunctionId("KeyboardInputLanguage",
                                      AssignerRegularity.PerAssigner,
                                      0,
                                      0,
                                      AssignerFunctionLocation.Here);

        /// <summary>
        /// Function id built from CommonFunctionIds.NoFunctionId at location Here. Unlike
        /// StandardKeyboardInputLanguageId it is given no name, regularity or numbers of its own.
        /// </summary>
        public static readonly NetworkFunctionId NoKeyboardLanguageFunctionId =
            new NetworkFunctionId(CommonFunctionIds.NoFunctionId, AssignerFunctionLocation.Here);


        /// <summary>
        /// Last text box that received an up event. It is static because the class handlers are
        /// static and shared by every text box. A second up on the same object inside the
        /// double-click interval opens the keyboard.
        /// </summary>
        private static object s_lastClickedObject;
        /// <summary>
        /// Stopwatch timestamp of the most recent up on any text box. WasDoubleClicked compares
        /// against it.
        /// </summary>
        private static long s_lastMouseUp;

        /// <summary>
        /// Set after the first Show. Later openings only toggle Visibility, so the window is shown
        /// and given its owner just once.
        /// </summary>
        private bool m_isShown;
        /// <summary>
        /// Turns touch moves on the drag handle into window position changes.
        /// </summary>
        private readonly TouchDragWindowPositioner m_dragPositioner;
        private PriroraTextBox m_target;
        private Adorner m_rectangleAdorner;
        private System.Windows.Documents.AdornerLayer m_adornerLayer;
        /// <summary>
        /// Starts true and is reset to true on every hide. OpenKeyboard overwrites it with the
        /// caller's flag before attaching. It decides both whether SetTargetTextBox adds an adorner
        /// and whether DetachTarget and HideKeyboard remove one.
        /// </summary>
        private bool m_useAdorner = true;

        private KeyboardWindowViewModel m_viewModel;

        /// <summary>
        /// Backing delegate for KeyboardClosed. It is changed only through the compare-and-swap
        /// loops below.
        /// </summary>
        private EventHandler m_keyboardClosed;

        /// <summary>
        /// Custom accessors that add and remove handlers without a lock.
        /// </summary>
        public event EventHandler KeyboardClosed
        {
            add
            {
                EventHandler original, current;
                current = m_keyboardClosed;
                // Combine with the value last read, then store it only if the field still holds
                // that value. If another thread changed it in between, CompareExchange returns the
                // newer delegate and the loop retries with it.
                do
                {
                    original = current;
                    var combined = (EventHandler) Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref m_keyboardClosed, combined, original);
                } while (current != original);
            }

            remove
            {
                EventHandler original, current;
                current = m_keyboardClosed;
                // Same retry loop as add, using Delegate.Remove. Removing a handler that was never
                // added leaves the delegate unchanged.
                do
                {
                    original = current;
                    var combined = (EventHandler) Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref m_keyboardClosed, combined, original);
                } while (current != original);
            }
        }

        /// <summary>
        /// Win32 message sent when an inactive window is clicked. FilterMessage answers it with
        /// MA_NOACTIVATE.
        /// </summary>
        private const int WM_MOUSEACTIVATE = 0x21;
        private const int MA_NOACTIVATE = 3;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyboardWindow"/> class.
        /// </summary>
        private KeyboardWindow()
        {
            // The constructor is private, so Init is the only place an instance is created.
            InitializeComponent();
            // Keeps the first Show from activating the window; KeyboardWindow_IsVisibleChanged
            // activates it explicitly instead.
            ShowActivated = false;

            m_dragPositioner = new TouchDragWindowPositioner(this);

            IsVisibleChanged += KeyboardWindow_IsVisibleChanged;
            PreviewTouchDown += OnPreviewTouchDown;
            // Touch.FrameReported is an application-wide static event. Touch_FrameReported
            // therefore sees touch frames for every window and only acts on them while this window
            // is visible.
            Touch.FrameReported += Touch_FrameReported;

        }
        #endregion

        #region Public
        /// <summary>
        /// Null until Init runs. ShowKeyboard, CancelAnyOpenKeyboard and the language handler
        /// dereference it, so Init must come first.
        /// </summary>
        public static KeyboardWindow Instance { get; private set; }

        private PriroraTextBox Target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        private Adorner RectangleAdorner
        {
            get { return m_rectangleAdorner; }
            set { m_rectangleAdorner = value; }
        }

        private System.Windows.Documents.AdornerLayer MyAdornerLayer
        {
            get { return m_adornerLayer; }
            set { m_adornerLayer = value; }
        }

        private static long DoubleClickTime
        {
            get
            {
                // Converts the system double-click time from milliseconds to Stopwatch ticks,
                // multiplying before dividing to keep precision. Example: frequency 10,000,000 and
                // 500 ms gives 10,000,000 × 500 / 1000 = 5,000,000 ticks.
                return Stopwatch.Frequency * ((long)Win32API.GetDoubleClickTime()) / 1000;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [was double clicked].
        /// </summary>
        /// <value>
        /// <c>true</c> if [was double clicked]; otherwise, <c>false</c>.
        /// </value>
        private static bool WasDoubleClicked
        {
            get
            {
                // True when fewer ticks than the double-click interval have passed since the last
                // up on any text box.
                return Stopwatch.GetTimestamp() - s_lastMouseUp < DoubleClickTime;
            }
        }


        /// <summary>
        /// Gets the clipboard data.
        /// </summary>
        /// <value>
        /// The clipboard data.
        /// </value>
        public static IDataObject ClipboardData
        {
            get
            {
                // Reading the clipboard can throw COMException, for example while another process
                // holds it. The error is traced and null is returned, which ClipboardContainsText
                // treats as no text.
                try
                {
                    return Clipboard.GetDataObject();
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Exception getting data from clipboard: " + ex);
                    return null;
                }
            }
        }
        private static bool ClipboardContainsText
        {
            get
            {
                IDataObject data = ClipboardData;
                // Text counts only if the data object reports the Text format. A failed clipboard
                // read gives false.
                return (data != null) && data.GetDataPresent(DataFormats.Text);
            }
        }

        /// <summary>
        /// Property-changed callback for CurrentLanguage. It pushes the new culture into the common
        /// keyboard so its keys follow the language. The source is always a KeyboardWindow because
        /// the property is registered on that type.
        /// </summary>
        private static void CurrentLanguageChanged(object source, DependencyPropertyChangedEventArgs e)
        {
            var keyboard = source as KeyboardWindow;
            keyboard.m_commonKeyboard.SetInputLanguage(keyboard.CurrentLanguage);
        }

        /// <summary>
        /// Its default is the input language current when the type is initialised.
        /// KeyboardWindowViewModel_InputLanguageChanged sets it later.
        /// </summary>
        public CultureInfo CurrentLanguage
        {
            get { return (CultureInfo)GetValue(CurrentLanguageProperty); }
            set { SetValue(CurrentLanguageProperty, value); }
        }
        public KeyboardWindowViewModel KeyboardWindowViewModel
        {
            get { return m_viewModel; }
            set { m_viewModel = value; }
        }

        public CapsLockState CapsLockStatus
        {
            get
            {
                return (CapsLockState)GetValue(CapsLockStatusProperty);
            }
            set
            {
                SetValue(CapsLockStatusProperty, value);
            }
        }

        /// <summary>
        /// Set by UpdateParagraphMode from the target's ParagraphDisplay behaviour. It is false
        /// when there is no target.
        /// </summary>
        public bool ParagraphMode
        {
            get { return (bool)GetValue(ParagraphModeProperty); }
            set { SetValue(ParagraphModeProperty, value); }
        }

        public TranslateTransform KeysPositionOffset
        {
            get { return (TranslateTransform)GetValue(KeysPositionOffsetProperty); }
            set { SetValue(KeysPositionOffsetProperty, value); }
        }

        /// <summary>
        /// SetTargetTextBox sets this true only for the Numeric character set.
        /// </summary>
        public bool IsKeyboardNumericOnly
        {
            get { return (bool)GetValue(IsKeyboardNumericOnlyProperty); }
            set { SetValue(IsKeyboardNumericOnlyProperty, value); }
        }

        /// <summary>
        /// The default value is read once, when the class's static fields are initialised. It does
        /// not follow later changes to the system input language.
        /// </summary>
        public static readonly DependencyProperty CurrentLanguageProperty =
            DependencyProperty.Register("CurrentLanguage", typeof(CultureInfo), typeof(KeyboardWindow),
                                        new PropertyMetadata(InputLanguageManager.Current.CurrentInputLanguage,
                                                             CurrentLanguageChanged));

        public static readonly DependencyProperty CapsLockStatusProperty =
            DependencyProperty.Register("CapsLockStatus", typeof(CapsLockState), typeof(KeyboardWindow),
                                        new UIPropertyMetadata(CapsLockState.Lowercase));

        public static readonly DependencyProperty ParagraphModeProperty =
          DependencyProperty.Register("ParagraphMode",
                                      typeof(bool),
                                      typeof(KeyboardWindow),
                                      new PropertyMetadata(false));

        public static readonly DependencyProperty KeysPositionOffsetProperty =
          DependencyProperty.Register("KeysPositionOffset",
                                      typeof(TranslateTransform),
                                      typeof(KeyboardWindow),
                                      new PropertyMetadata(null));

        public static readonly DependencyProperty IsKeyboardNumericOnlyProperty =
          DependencyProperty.Register("IsKeyboardNumericOnly",
                                      typeof(bool),
                                      typeof(KeyboardWindow),
                                      new PropertyMetadata(false));

        /// <summary>
        /// Lazily yields the five keyboard parts in a fixed order: the common part first, then the
        /// four layouts.
        /// </summary>
        private IEnumerable<KeyboardBase> Keyboards
        {
            get
            {
                yield return m_commonKeyboard;
                yield return m_alphanumericKeyboard;
                yield return m_numericKeyboard;
                yield return m_specialKeyboard;
                yield return m_numericOnlyKeyboard;
            }

        }


        /// <summary>
        /// The class handlers are registered on the PriroraTextBox type. They run for every
        /// instance in the application without attaching to each box.
        /// </summary>
        public static void Init(NetworkFunctionId keyboardInputLanguageId = null)
        {
            Instance = new KeyboardWindow();
            EventManager.RegisterClassHandler(
                typeof(PriroraTextBox),
                UIElement.TouchUpEvent,
                new RoutedEventHandler(TextBox_TouchUp));

            EventManager.RegisterClassHandler(
                typeof(PriroraTextBox),
                UIElement.MouseUpEvent,
                new RoutedEventHandler(TextBox_MouseUp));

            // A null argument falls back to StandardKeyboardInputLanguageId.
            NetworkFunctionId keyboardLanguageId = keyboardInputLanguageId ?? StandardKeyboardInputLanguageId;
            Instance.KeyboardWindowViewModel = new KeyboardWindowViewModel(keyboardLanguageId);
            // The chain runs from the view model's culture display change, through
            // KeyboardWindowViewModel_InputLanguageChanged setting CurrentLanguage, to
            // CurrentLanguageChanged updating the keys.
            Instance.KeyboardWindowViewModel.KeyboardInputLanguageCulture.StringDisplayChanged += KeyboardWindowViewModel_InputLanguageChanged;
            // Turns off press-and-hold on the window, so a held key is not turned into a
            // right-click gesture.
            Stylus.SetIsPressAndHoldEnabled(Instance, false);
        }

        
        /// <summary>
        /// Static entry point. By default it attaches to the control without an adorner. The
        /// double-tap path passes useAdorner true.
        /// </summary>
        public static void ShowKeyboard(PriroraTextBox textBox, string defaultText = null,
                                        VirtualKeyboardPositioningMode positionMode = VirtualKeyboardPositioningMode.AttachToControl,
                                        string title = null, bool useAdorner = false)
        {
            Instance.OpenKeyboard(textBox, defaultText, positionMode, title, useAdorner);
        }

        /// <summary>
        /// Does nothing when the window is hidden. Otherwise it goes through the common keyboard's
        /// OK handler.
        /// </summary>
        public static void CancelAnyOpenKeyboard()
        {
            // If the on-screen keyboard window is open then cancel it
            if (Instance.IsVisible)
            {
                Instance.m_commonKeyboard.OnOkButtonClicked();
            }
        }

        protected override void OnParentAppSelectedForView(bool selectionState)
        {
            // Hides without accepting when this app is deselected while visible on a console
            // session.
            if (!selectionState && IsVisible && UtilsLib.ProcessUtil.IsOnAConsole)
            {
                HideKeyboard();
            }
        }

        /// <summary>
        /// Copy is enabled exactly when the target is not in password mode. The local holds the
        /// negation of GetPasswordMode. Nothing happens when the callback or Target is null.
        /// </summary>
        private void RefreshCopyEnabled()
        {
            CommonKeyboard.EnabledChangedHandler handler = CommonKeyboard.RefreshCopyEnabledCallback;
            if (handler != null)
            {
                if (Target != null)
                {
                    bool enteringPassword = !Behaviours.GetPasswordMode(Target);
                    handler(enteringPassword);
                }
            }
        }

        private void RefreshPasteEnabled()
        {
            CommonKeyboard.EnabledChangedHandler handler = CommonKeyboard.RefreshPasteEnabledCallback;
            if (handler != null)
            {
                // Paste is enabled when the clipboard offers text. A clipboard failure disables
                // it.
                handler(ClipboardContainsText);
            }
        }
        #endregion

        #region Internals

        internal Control GetKeyboardInputControl()
        {
            // Password targets are edited in the common keyboard's password box; all others use
            // its text box.
            return (Target != null && Behaviours.GetPasswordMode(Target)) ? m_commonKeyboard.PasswordBox : (Control)m_commonKeyboard.KeyboardTextBox;
        }

        internal PriroraTextBox GetTarget()
        {
            return Target;
        }

        /// <summary>
        /// Reference comparison. After hiding, Target still holds the last box, so this stays true
        /// for it.
        /// </summary>
        public bool IsActiveTarget(PriroraTextBox textBox)
        {
            return textBox == Target;
        }

        /// <summary>
        /// Returns the OK button of the first visible layout, checked in the order alphanumeric,
        /// numeric, special, numeric-only. It is null when none is visible, for example while the
        /// window is hidden.
        /// </summary>
        internal KeyboardButtonBase GetOkButton()
        {
            //Checks which keyboard is open and returns the OK button of the open keyboard. 
            if (m_alphanumericKeyboard.IsVisible) return m_alphanumericKeyboard.okButton;
            if (m_numericKeyboard.IsVisible) return m_numericKeyboard.okButton;
            if (m_specialKeyboard.IsVisible) return m_specialKeyboard.okButton;
            if (m_numericOnlyKeyboard.IsVisible) return m_numericOnlyKeyboard.okButton;
            return null;
        }
        #endregion

        #region Privates
        /// <summary>
        /// UpdateTarget runs while the target is still hooked and EditInProgress is still true.
        /// HideKeyboard then unhooks it and reports acceptedInput true. This is the only path that
        /// reports true.
        /// </summary>
        private void AcceptInput()
        {
            UpdateTarget();
            HideKeyboard(acceptedInput: true);
        }

        private void HideKeyboard(bool acceptedInput = false)
        {
            // Other windows are re-enabled before hiding, reversing what OpenKeyboard did.
            SetOtherWindowsHitTestVisible(true);
            Visibility = Visibility.Hidden;
            DetachTarget();

            // The adorner is removed here as well as in DetachTarget. It then goes back to the
            // default so a later caller that skips OpenKeyboard sees true.
            if (m_useAdorner)
                MyAdornerLayer?.Remove(RectangleAdorner);
            m_useAdorner = true;
           
            //Tell subscribers that keyboard is closing
            this.OnKeyboardClosed(acceptedInput);
        }

        /// <summary>
        /// Toggles IsHitTestVisible on each other visible window. Because the property is inherited
        /// downward, text boxes in those windows also stop hit testing, and OpenKeyboard refuses
        /// them.
        /// </summary>
        private void SetOtherWindowsHitTestVisible(bool isHitTestVisible)
        {
            //Enable/Disable hit test on all other windows in app since we don't want user to be able to 
            //click anywhere else inside this application until the keyboard is closed
            foreach (var appMenuWindow in AllOtherVisibleWindows())
            {
                appMenuWindow.IsHitTestVisible = isHitTestVisible;
            }
        }

        /// <summary>
        /// Builds the text to write back. It starts from the keyboard text box's raw text.
        /// </summary>
        internal void UpdateTarget()
        {
            PriroraTextBox keyboardTextBox = m_commonKeyboard.KeyboardTextBox;
            string valFormatted = keyboardTextBox.Text;

            // Fixing happens only when the target allows OK while invalid. Each
            // IFixableValidationRule on the keyboard binding is applied in order to the previous
            // rule's output. With rules A then B, text t becomes B(A(t)).
            if (Behaviours.GetAllowOkIfInvalid(Target))
            {
                BindingExpression be = keyboardTextBox.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                {
                    foreach (IFixableValidationRule fixableValidationRule in be.ParentBinding.ValidationRules.OfType<IFixableValidationRule>())
                    {
                        valFormatted = fixableValidationRule.FixText(valFormatted);
                    }
                }
            }

            // The target gets the fixed text. Setting it also fires Target_TextChanged, which is
            // still hooked at this point. The composition raised below carries the unfixed
            // keyboard text.
            Target.Text = valFormatted;
            // Raises PreviewTextInput on the target, so handlers that watch for typed input see
            // the entry as if it had been typed.
            var textCompositionEventArgs = new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, Target, keyboardTextBox.Text))
                {
                    RoutedEvent = TextCompositionManager.PreviewTextInputEvent,
  
                };
            Target.RaiseEvent(textCompositionEventArgs);
        }

        private void UpdateParagraphMode()
        {
            ParagraphMode = Target != null && Behaviours.GetParagraphDisplay(Target);
        }

        /// <summary>
        /// On the first show the main window becomes the owner, so the keyboard stays above it and
        /// minimises with it. Later calls do nothing here.
        /// </summary>
        private void EnsureShown()
        {
            if (!m_isShown)
            {
                Owner = Application.Current.MainWindow;
                Show();
                m_isShown = true;
            }
        }

        /// <summary>
        /// Attaches, positions and shows the keyboard. It then blocks the other windows until
        /// HideKeyboard restores them.
        /// </summary>
        private void OpenKeyboard(PriroraTextBox textBox, string defaultText = null,
                     VirtualKeyboardPositioningMode positionMode = VirtualKeyboardPositioningMode.AttachToControl,
                     string title = null, bool useAdorner = false)
        {
            // Don't open the keyboard if it's disallowed (which will be the case for text boxes explicitly disabled from using a keyboard, while other windows are open)
            if (textBox == null || !textBox.IsHitTestVisible)
                return;

            // A second open while visible is ignored. Moving to another box while open goes
            // through GoToPrevious or GoToNext instead.
            if (IsVisible)
                return;

            // Must be set before SetTargetTextBox, which reads it when deciding whether to add the
            // adorner.
            m_useAdorner = useAdorner;

            //Attach current keyboard to given text box.
            SetTargetTextBox(textBox, defaultText);
            m_commonKeyboard.SetTitle(title);

            Point location = new Point();
            switch (positionMode)
            {

                case VirtualKeyboardPositioningMode.AttachToControl:
                    // Uses the grid's declared Width and Height as the keyboard size when fitting
                    // it beside the control.
                    Point? displayPos = GetDisplayPos(textBox, m_keyboardGrid.Width, m_keyboardGrid.Height);
                    // A null position means the control or its fallback had no bounds or no
                    // presentation source. In that case the keyboard is centred via
                    // FindWindowCenter; otherwise the computed point is used.
                    location = displayPos != null ? displayPos ?? location : FindWindowCenter();
                    break;
                case VirtualKeyboardPositioningMode.Center:
                    // Centres on the text box's own window, unless the options force the main
                    // window.
                    location = FindWindowCenter(textBox);
                    break;
            }

            // The position is applied before showing, so the window appears in place.
            Left = location.X;
            Top = location.Y;
            SetOtherWindowsHitTestVisible(false);
            MakeVisible();
        }

        private void MakeVisible()
        {
            // Visibility is set only when it differs. Showing triggers
            // KeyboardWindow_IsVisibleChanged.
            EnsureShown();
            if (Visibility != Visibility.Visible)
            {
                Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Unhooks the target's events and clears EditInProgress but leaves Target set. GetTarget,
        /// IsActiveTarget and KeyboardWindow_IsVisibleChanged still see the last box after hiding.
        /// </summary>
        private void DetachTarget()
        {

            if (Target != null)
            {
                Target.IsVisibleChanged -= Target_IsVisibleChanged;
                Target.TextChanged -= Target_TextChanged;
                if (m_useAdorner)
                    MyAdornerLayer?.Remove(RectangleAdorner);
                Target.EditInProgress = false;
            }
        }

        private void SetTargetTextBox(PriroraTextBox textBox, string defaultText = null)
        {
            // The previous target is detached first so its handlers are not left attached when
            // switching boxes.
            DetachTarget();

            Target = textBox;
            Target.EditInProgress = true;

            //Add adorner
            var adornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(Target);

            if (m_useAdorner && adornerLayer != null)
            {
                MyAdornerLayer = adornerLayer;
                RectangleAdorner = new global::VirtualKeyboard.AnimAdorner(Target);
                MyAdornerLayer.Add(RectangleAdorner);
            }

            //Setup appropriate keyboard to display based on passed parameter value
            ApplyOnScreenKeyboard(Behaviours.GetCharacterSet(textBox));
            IsKeyboardNumericOnly = (Behaviours.GetCharacterSet(textBox) == CharacterSet.Numeric);


            Target.IsVisibleChanged += Target_IsVisibleChanged;
            Target.TextChanged += Target_TextChanged;

            // No keyboard binding means the keyboard text box has no Text binding. Password mode,
            // paragraph mode and the common keyboard's target setup are then skipped.
            BindingBase bindingBase = CreateKeyboardBinding();
            if (bindingBase == null)
                return;

            // The new binding replaces the keyboard text box's existing one. If it does not become
            // active, a warning is traced and the rest of the setup is skipped.
            BindingStatus status = m_commonKeyboard.KeyboardTextBox.SetBinding(TextBox.TextProperty, bindingBase).Status;
            if (status != BindingStatus.Active)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SetBinding Failed for keyboard textbox. Error = {0}", status);
                return;
            }


            m_commonKeyboard.SetPasswordMode(Behaviours.GetPasswordMode(textBox), textBox.Text);
            //Do We Need to Paragraph Mode
            UpdateParagraphMode();
            m_commonKeyboard.SetTargetTextBox(textBox, Context.GetBehaviour(textBox), defaultText);
            // The numeric-only layout follows the target's real-value linking mode.
            m_numericOnlyKeyboard.SetLinkingMode(Behaviours.GetRealValueMode(textBox)); 
        }

        /// <summary>
        /// Builds a binding with the same source and path as the keyboard text box's current
        /// binding. It takes the target's converter and validation rules, so input is checked as
        /// the target would check it. Returns null when the keyboard text box has no binding.
        /// </summary>
        private BindingBase CreateKeyboardBinding()
        {
            // textbox used to display keyboard input
            var keyboardBinding = m_commonKeyboard.KeyboardTextBox.GetBindingExpression(TextBox.TextProperty);

            if (keyboardBinding == null)
                return null;

            // The validation flags make errors set Validation.HasError and raise the routed
            // Validation.Error event. Grid_Error, which takes ValidationErrorEventArgs,
            // re-evaluates the OK buttons from these errors.
            var keyboardTextBoxbinding = new Binding()
                {
                    // these values are for the binding from the keyboard to the target text box
                    // copy from the binding on the keyboard text box
                    RelativeSource = keyboardBinding.ParentBinding.RelativeSource,
                    Path = keyboardBinding.ParentBinding.Path,
                    ValidatesOnDataErrors = true,
                    ValidatesOnExceptions = true,
                    NotifyOnValidationError = true
                };

            // target textbox has the other end of the binding
            BindingExpression targetBinding = Target.GetBindingExpression(TextBox.TextProperty);
            // A target without a Text binding adds no converter and no regular rules; only the
            // additional rules below are added.
            if (targetBinding != null)
            {
                keyboardTextBoxbinding.Converter = targetBinding.ParentBinding.Converter;
                keyboardTextBoxbinding.ConverterParameter = targetBinding.ParentBinding.ConverterParameter;

                // copy all regular validation rules
                foreach (ValidationRule validationRule in targetBinding.ParentBinding.ValidationRules)
                {
                    // The same rule instances are added, not copies.
                    keyboardTextBoxbinding.ValidationRules.Add(validationRule);
                }
            }

            // copy additional validation rules
            foreach (ValidationRule validationRule in Target.GetAllAdditionalValidationRules())
            {
                // Rules attached to the target outside its binding are applied as well.
                keyboardTextBoxbinding.ValidationRules.Add(validationRule);
            }
            return keyboardTextBoxbinding;
        }

        /// <summary>
        /// Shows exactly one of the four layouts. Alphanumeric opens on the numeric layout, Numeric
        /// on the numeric-only layout, and any other set on the alphanumeric layout.
        /// </summary>
        private void ApplyOnScreenKeyboard(CharacterSet characterSet)
        {
            switch (characterSet)
            {
                case CharacterSet.Alphanumeric:
                    m_alphanumericKeyboard.Visibility = Visibility.Hidden;
                    m_numericKeyboard.Visibility = Visibility.Visible;
                    m_specialKeyboard.Visibility = Visibility.Hidden;
                    m_numericOnlyKeyboard.Visibility = Visibility.Hidden;
                    break;
                case CharacterSet.Numeric:
                    m_alphanumericKeyboard.Visibility = Visibility.Hidden;
                    m_numericKeyboard.Visibility = Visibility.Hidden;
                    m_specialKeyboard.Visibility = Visibility.Hidden;
                    m_numericOnlyKeyboard.Visibility = Visibility.Visible;
                    break;
                default:
                    m_alphanumericKeyboard.Visibility = Visibility.Visible;
                    m_numericKeyboard.Visibility = Visibility.Hidden;
                    m_specialKeyboard.Visibility = Visibility.Hidden;
                    m_numericOnlyKeyboard.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// The parent is the main window when the option forces it, or when the box is null or in
        /// no window; otherwise it is the box's own window.
        /// </summary>
        private Point FindWindowCenter(PriroraTextBox textBox = null)
        {
            var parentWindow = Options.Options.AlwaysShowKeyboardOnMainScreen ? 
                                              Application.Current.MainWindow : 
                                              ((textBox == null ? Application.Current.MainWindow : Window.GetWindow(textBox)) ?? Application.Current.MainWindow);

            var width = parentWindow.ActualWidth;
            var height = parentWindow.ActualHeight;
            var parentWindowLeft = parentWindow.Left;
            var parentWindowTop = parentWindow.Top;
            // Centres the keyboard's current size on the parent. Example: parent Left 100, width
            // 1000, keyboard ActualWidth 400 gives X = 500 − 200 + 100 = 400.
            return new Point((width / 2) - (ActualWidth / 2) + parentWindowLeft,
                             (height / 2) - (ActualHeight / 2) + parentWindowTop);
        }

        /// <summary>
        /// Finds the screen position for the keyboard's top-left corner, just below or above the
        /// control and kept inside a containing visual. Returns null when no usable bounds or
        /// presentation source exist.
        /// </summary>
        private static Point? GetDisplayPos(Visual control, double width, double height)
        {
            Rect rect;
            var wpfVisual = control;
            DependencyObject dependencyObject;
            DependencyObject current = control;
            // Ancestors are pushed as the walk goes up, so popping starts from the root.
            var parents = new Stack<DependencyObject>(20);

            //Collecting all parents of the control.
            do
            {
                dependencyObject = VisualTreeHelper.GetParent(current);
                current = dependencyObject;
                if (dependencyObject != null)
                    parents.Push(dependencyObject);
            } while (dependencyObject != null);

            //Searching for a WPF visual that has non-empty extent, starting from the root.
            while (true)
            {
                // Pops from the root downward and stops at the first Visual whose descendant
                // bounds have finite width and height. That visual becomes the container.
                dependencyObject = parents.Pop();
                var visual = dependencyObject as Visual;
                if (visual != null)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "GetDisplayPos() - Parent " + visual.DependencyObjectType.Name);
                    rect = VisualTreeHelper.GetDescendantBounds(visual);
                    if (!double.IsInfinity(rect.Width) && !double.IsInfinity(rect.Height))
                    {
                        //Found one. Breaking the loop.
                        wpfVisual = visual;
                        dependencyObject = null;
                    }
                }
                if (dependencyObject == null)
                    break;
            }
     
            // The device transform's M11 and M22 are the DPI scale factors, for example 1.5 at 144
            // DPI. They convert between device pixels and WPF units.
            System.Windows.Media.Matrix m = PresentationSource.FromVisual(control).CompositionTarget.TransformToDevice;
            var dpiRatioX = m.M11;
            var dpiRatioY = m.M22;
            var controlBounds = VisualTreeHelper.GetDescendantBounds(control);
            // When the control has no extent, its AlternateDisplayLocation visual is measured
            // instead. Null is returned when there is none or it is also empty.
            if (controlBounds.IsEmpty)
            {
                var source = Behaviours.GetAlternateDisplayLocation(control) as Visual;
                if (source != null)
                {
                    controlBounds = VisualTreeHelper.GetDescendantBounds(source);
                    if (controlBounds.IsEmpty)
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            // An empty container falls back to a rectangle sized by the main window's ActualWidth
            // and Height.
            rect = VisualTreeHelper.GetDescendantBounds(wpfVisual);
            if (rect.IsEmpty)
            {
                rect = new Rect(0, 0,
                                Application.Current.MainWindow.ActualWidth,
                                Application.Current.MainWindow.Height);
            }
            rect.Width = rect.Width/dpiRatioX;
            rect.Height = rect.Height/dpiRatioY;
            // PointToScreen gives device pixels. The control's corners are then divided by the DPI
            // ratios.
            Point controlBottomLeft = control.PointToScreen(controlBounds.BottomLeft);
            Point controlTopLeft = control.PointToScreen(controlBounds.TopLeft);
            Point visualBottomRight = wpfVisual.PointToScreen(rect.BottomRight);

            controlBottomLeft.X = controlBottomLeft.X/dpiRatioX;
            controlBottomLeft.Y = controlBottomLeft.Y/dpiRatioY;
            controlTopLeft.Y = controlTopLeft.Y/dpiRatioY;
            controlTopLeft.X = controlTopLeft.X/dpiRatioX;
            // Shifts left when the keyboard would run past the container's right edge. Example: X
            // 900, width 400, right edge 1200 gives 1300 > 1200, so X becomes 800.
            if (controlBottomLeft.X + width > visualBottomRight.X)
                controlBottomLeft.X = visualBottomRight.X - width;

            // If the keyboard does not fit below, it goes above the control with a 4-unit gap;
            // otherwise it sits 2 units below. Example: top 700, bottom 730, height 300, container
            // bottom 900 gives 1030 > 900, so Y = 700 − 300 − 4 = 396.
            if (controlBottomLeft.Y + height > visualBottomRight.Y)
            {
                controlBottomLeft.Y = controlTopLeft.Y - height - 4;
            }
            else
            {
                controlBottomLeft.Y += 2;
            }
            var source2 = PresentationSource.FromVisual(control);
            if (source2 == null || source2.CompositionTarget == null)
            {
                return null;
            }
            // If converting the point from device units gives a negative coordinate, that
            // coordinate of the result is set to 0.
            Point transformedLocation = source2.CompositionTarget.TransformFromDevice.Transform(controlBottomLeft);

            if (transformedLocation.X < 0)
            {
                controlBottomLeft.X = 0;
            }
            if (transformedLocation.Y < 0)
            {
                controlBottomLeft.Y = 0;
            }

            return controlBottomLeft;
        }
        /// <summary>
        /// Can be called from any thread. The text is queued to the UI dispatcher at Send priority,
        /// the highest. Null text, or no running Application, is ignored.
        /// </summary>
        public void ProcessDirectTextInput(string text)
        {
            if (text != null)
            {
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action<object>(KeyboardWindow_TextInput), DispatcherPriority.Send, new object[] { text });
                }
            }
        }

        /// <summary>
        /// Maps digit strings to the numeric layout's digit buttons, whichever layout is visible.
        /// "#" maps to the special layout's hash key and "Enter" to the visible layout's OK button.
        /// Any other string is ignored.
        /// </summary>
        private void KeyboardWindow_TextInput(object input)
        {
            var keyboard = input as string;
            switch (keyboard)
            {
                case "1":
                    m_numericKeyboard.digitButton1.SendKey();
                    break;
                case "2":
                    m_numericKeyboard.digitButton2.SendKey();
                    break;
                case "3":
                    m_numericKeyboard.digitButton3.SendKey();
                    break;
                case "4":
                    m_numericKeyboard.digitButton4.SendKey();
                    break;
                case "5":
                    m_numericKeyboard.digitButton5.SendKey();
                    break;
                case "6":
                    m_numericKeyboard.digitButton6.SendKey();
                    break;
                case "7":
                    m_numericKeyboard.digitButton7.SendKey();
                    break;
                case "8":
                    m_numericKeyboard.digitButton8.SendKey();
                    break;
                case "9":
                    m_numericKeyboard.digitButton9.SendKey();
                    break;
                case "0":
                    m_numericKeyboard.digitButton0.SendKey();
                    break;
                case "#":
                    m_specialKeyboard.hashButton.SendKey();
                    break;
                case "Enter":
                    // Enter is dropped when no layout is visible or its OK button is disabled by
                    // Grid_Error. Otherwise the key is sent and the input is accepted.
                    KeyboardButtonBase enterButton = GetOkButton();
                    if (enterButton != null && enterButton.IsEnabled == true)
                    {
                        enterButton.SendKey();
                        AcceptInput();
                    }
                    break;
            }
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// True when the target sits in a control that can move to a previous or next editor.
        /// </summary>
        public bool HasValidPrevNextControl()
        {
            return Context.GetControlThatHasPrevNext(Target) != null;
        }

        /// <summary>
        /// Moves to the previous editable box and retargets the keyboard without closing it. The
        /// window keeps its position and the current adorner setting.
        /// </summary>
        public void GoToPrevious()
        {
            IHasPrevNext control = Context.GetControlThatHasPrevNext(Target);
            if (control == null)
                return;

            var newControl = control.GoToPrevious();
            if (newControl == null)
                return;

            var textBox = newControl.EditableTextBox;
            if (textBox != null)
                SetTargetTextBox(textBox);
        }

        /// <summary>
        /// Mirror of GoToPrevious in the forward direction. Nothing changes when there is no
        /// container or no next editor.
        /// </summary>
        public void GoToNext()
        {
            IHasPrevNext control = Context.GetControlThatHasPrevNext(Target);
            if (control == null)
                return;

            var newControl = control.GoToNext();
            if (newControl == null)
                return;

            var textBox = newControl.EditableTextBox;
            if (textBox != null)
                SetTargetTextBox(textBox);
        }

        internal void SetRealValueMode(RealValueLinkingMode realValueMode)
        {
            // Writes the mode onto the current target, so Target must not be null.
            Behaviours.SetRealValueMode(Target, realValueMode);
        }

        public enum VirtualKeyboardPositioningMode
        {
            AttachToControl,
            Center,
        }

        /// <summary>
        /// Subscribers receive BoolValueEventArgs telling whether the text was written back to the
        /// target.
        /// </summary>
        protected virtual void OnKeyboardClosed(bool changesAppliedtoTarget)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("OnKeyboardClosed called [changes applied={0}]", changesAppliedtoTarget));
            if (m_keyboardClosed != null)
                m_keyboardClosed(this, new BoolValueEventArgs(changesAppliedtoTarget));
        }

        private static void KeyboardWindowViewModel_InputLanguageChanged(object sender, TextValueEventArgs e)
        {
            // Update current language from property change for binding support
            Instance.CurrentLanguage = new CultureInfo(e.TxtValue);
        }

        /// <summary>
        /// Handles a text box being touched (to show the keyboard)
        /// </summary>
        /// <param name="sender">The object to which the event was added.</param>
        /// <param name="e">The event data.</param>
        private static void TextBox_TouchUp(object sender, RoutedEventArgs e)
        {
            // Ignore any non-physical touches (i.e. EnableMouseAsTouchDevice is true and someone clicked with their mouse)
            if (!UtilsLib.ProcessUtil.ShouldHandleTouchEvents)
                return;

            // Handle the event as normal
            TextBox_OnTouchOrMouseUp(sender, e);
        }

        /// <summary>
        /// Handles a text box being clicked (to show the keyboard)
        /// </summary>
        /// <param name="sender">The object to which the event was added.</param>
        /// <param name="e">The event data.</param>
        private static void TextBox_MouseUp(object sender, RoutedEventArgs e)
        {
            // Mouse ups are handled without the physical-touch filter used for touch ups.
            TextBox_OnTouchOrMouseUp(sender, e);
        }

        /// <summary>
        /// Opens the keyboard on a second up over the same editable box within the double-click
        /// interval. The first up on a box only records it.
        /// </summary>
        private static void TextBox_OnTouchOrMouseUp(object sender, RoutedEventArgs e)
        {
            PriroraTextBox textBox = sender as PriroraTextBox;
            // Only PriroraTextBox senders take part. Keyboard-window text boxes and read-only
            // boxes are skipped before the double-tap state is touched.
            if (textBox == null) return;
            
            // Ignore touch/click if this text box is intended for keyboard window
            if (Behaviours.GetIsKeyboardWindowText(textBox) == true)
                return;

            // Ignore read-only text boxes
            if (!textBox.Editable)
                return;

            // Check for a double-tap on the text box
            if (ReferenceEquals(sender, s_lastClickedObject))
            {
                // Possible double click, show the keyboard if it is a double click
                if (WasDoubleClicked)
                {
                    // Get display title to display for the keyboard if it gets displayed
                    string keyboardTitle = Context.GetKeyboardTitle(textBox);

                    // Display the keyboard and attach it to sender object
                    ShowKeyboard(textBox, title: keyboardTitle, useAdorner: true);
                }
            }
            else
            {
                // Remember the clicked text box to detect a double-tap
                s_lastClickedObject = sender;
            }

            // Unselect text to handle double/triple tap support 
            textBox.Select(0, 0);
            // The timestamp is refreshed on every up, including the first, so the interval runs
            // from the previous up. Example: up on box A at 0 ms records A; up on A at 300 ms with
            // a 500 ms interval opens the keyboard.
            s_lastMouseUp = Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// When shown, the window is activated and focus is moved into the keyboard text box; copy
        /// and paste availability is then refreshed. When hidden, any touch captures left over are
        /// released.
        /// </summary>
        private void KeyboardWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                Activate();

                // Finds set current input focus on keyboard window, to have its textbox
                // migrate focus from editing textbox of browser. this implicitly
                // activate the window. SetFocus by this call does not work
                m_commonKeyboard.FocusKeyboardTextBox();
                //Getting Copy Enabled Status
                RefreshCopyEnabled();
                //Getting Paste Enabled Status
                RefreshPasteEnabled();
            }
            else if (AreAnyTouchesCaptured)
            {
                ReleaseAllTouchCaptures();
            }

            if (Target != null)
            {
                // Mirrors visibility onto the target's KeyboardVisible behaviour. After a hide,
                // Target still names the last box, so that box receives false.
                Behaviours.SetKeyboardVisible(Target, IsVisible);
            }
        }

        /// <summary>
        /// Called when a set of touch points are reported, this method contains some special support to
        /// handle the virtual keyboard specifically. Captures touches that are on buttons (to make clicking them work), but otherwise
        /// allows touches outside our window during our modal dialog to pass through.
        /// </summary>
        /// <param name="sender">The object which raised the event.</param>
        /// <param name="e">The touch frame and its details.</param>
        private void Touch_FrameReported(object sender, TouchFrameEventArgs e)
        {
            // Set per touch to tell whether the device is already among the touches over this
            // window.
            bool foundTouch;

            // Get all touches over this window
            TouchPointCollection touches = e.GetTouchPoints(this);

            if (IsVisible)
            {
                // The positions are relative to this window. A Down over a PriroraButton is
                // captured unless already over the window. Any other action, including Move,
                // releases that device's capture.
                foreach (TouchPoint touchPoint in touches)
                {
                    // Check if this touch is starting (down) or ending (up)
                    if (TouchAction.Down == touchPoint.Action)
                    {
                        // Attempt to capture any touch that is down over an interactable button

                        // Check if there are any touches already captured in this window
                        if (TouchesOver != null)
                        {
                            // Test if this TouchPoint is already captured, if so then we should NOT capture it
                            foundTouch = false;
                            // Touch devices are matched by Id.
                            foreach (TouchDevice captured in TouchesOver)
                            {
                                if (touchPoint.TouchDevice.Id == captured.Id)
                                {
                                    foundTouch = true;
                                    break;
                                }
                            }

                            // Attempt to capture it if it isn't already
                            if (!foundTouch && touchPoint.TouchDevice.Target is PriroraButton)
                            {
                                CaptureTouch(touchPoint.TouchDevice);
                            }
                        }
                        else
                        {
                            // Attempt to capture the touch if it is over a button (never been done yet)
                            if (touchPoint.TouchDevice.Target is PriroraButton)
                            {
                                CaptureTouch(touchPoint.TouchDevice);
                            }
                        }
                    }
                    else
                    {
                        // Release any touch when it is no longer pressed
                        ReleaseTouchCapture(touchPoint.TouchDevice);
                    }
                }
            }
            else
            {
                // While hidden, captures are dropped so touches cannot stay bound to the invisible
                // window.
                if (AreAnyTouchesCaptured)
                {
                    // Release all touch captures if the window is hidden
                    ReleaseAllTouchCaptures();
                }
            }
        }

        private void NumericOnlyKeyboard_TogglePlusMinus(object sender, RoutedEventArgs e)
        {
            m_commonKeyboard.ToggleValuePositive();
        }

        private void NumericOnlyKeyboard_ClearInput(object sender, RoutedEventArgs e)
        {
            m_commonKeyboard.ClearInputValue();
        }

        /// <summary>
        /// Cycles alphanumeric, numeric, special and back to alphanumeric. When the numeric-only
        /// layout is showing, no branch matches and nothing changes.
        /// </summary>
        private void CommonKeyboard_SwitchKeyboard(object sender, RoutedEventArgs e)
        {
            //Here, we toggle between the 3 keyboards. We also have an alphanumeric
            //keyboard with symbols instead of numbers. However there is currently no way to toggle
            //to it as we would not like to clutter the keyboard.

            if (m_alphanumericKeyboard.IsVisible)
            {
                m_alphanumericKeyboard.Visibility = Visibility.Hidden;
                m_numericKeyboard.Visibility = Visibility.Visible;
                m_specialKeyboard.Visibility = Visibility.Hidden;
            }
            else if (m_numericKeyboard.IsVisible)
            {
                m_alphanumericKeyboard.Visibility = Visibility.Hidden;
                m_numericKeyboard.Visibility = Visibility.Hidden;
                m_specialKeyboard.Visibility = Visibility.Visible;
            }
            else if (m_specialKeyboard.IsVisible)
            {
                m_alphanumericKeyboard.Visibility = Visibility.Visible;
                m_numericKeyboard.Visibility = Visibility.Hidden;
                m_specialKeyboard.Visibility = Visibility.Hidden;
            }
        }

        private void CommonKeyboard_CloseRequested(object sender, RoutedEventArgs e)
        {
            // Closing from the keyboard hides without accepting, so subscribers get false.
            HideKeyboard();
        }

        /// <summary>
        /// The window is hidden instead of closed, so the single Instance stays usable. In design
        /// mode the close goes ahead.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (UtilsLib.Platform.ProcessUtil.IsInDesignMode)
                return;

            // Don't close the window, just hide it
            HideKeyboard();
            e.Cancel = true;
        }

        private void Target_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Reloads the target's text into the common keyboard. This also runs when UpdateTarget
            // writes the text, since the handler is still hooked then.
            m_commonKeyboard.LoadTargetText(Target);
        }

        private void Target_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           TextBox textBox = sender as TextBox;

           if (textBox == null)
               return;

           // Hides without accepting when the target disappears and its HideKeyboardWhenNotVisible
           // behaviour is set.
           if (!textBox.IsVisible)
           {
               // Hide keyboard when parent control is not visible if that is specified for the control
               if (Behaviours.GetHideKeyboardWhenNotVisible(textBox))
               {
                   HideKeyboard();
               }
           }
       }

        private void Keyboard_OnInputAccepted(object sender, RoutedEventArgs e)
        {
            // Raised by the layouts' OK path. It writes the text back and hides.
            AcceptInput();
        }

        private void Grid_Error(object sender, ValidationErrorEventArgs e)
        {
            // OK is enabled when the keyboard text box has no validation error, or when that text
            // box allows OK while invalid. The same state is applied to all four layouts.
            bool isValid = !Validation.GetHasError(m_commonKeyboard.KeyboardTextBox) || Behaviours.GetAllowOkIfInvalid(m_commonKeyboard.KeyboardTextBox);
            m_specialKeyboard.okButton.IsEnabled = isValid;
            m_numericKeyboard.okButton.IsEnabled = isValid;
            m_alphanumericKeyboard.okButton.IsEnabled = isValid;
            m_numericOnlyKeyboard.okButton.IsEnabled = isValid;
        }

        private void DragHandle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse dragging uses the window's built-in DragMove; touch dragging goes through
            // m_dragPositioner.
            DragMove();
        }

        private void DragHandle_TouchDown(object sender, TouchEventArgs e)
        {
            // Ignore any non-physical touches (i.e. EnableMouseAsTouchDevice is true and someone clicked with their mouse)
            if (!UtilsLib.ProcessUtil.ShouldHandleTouchEvents)
                return;

            // Begin, update and end must arrive in order for the positioner to track a drag.
            m_dragPositioner.BeginDrag(e, sender as IInputElement);
        }

        private void DragHandle_TouchMove(object sender, TouchEventArgs e)
        {
            // Ignore any non-physical touches (i.e. EnableMouseAsTouchDevice is true and someone clicked with their mouse)
            if (!UtilsLib.ProcessUtil.ShouldHandleTouchEvents)
                return;

            m_dragPositioner.UpdateDrag(e, sender as IInputElement);
        }

        private void DragHandle_TouchUp(object sender, TouchEventArgs e)
        {
            // Ignore any non-physical touches (i.e. EnableMouseAsTouchDevice is true and someone clicked with their mouse)
            if (!UtilsLib.ProcessUtil.ShouldHandleTouchEvents)
                return;

            m_dragPositioner.EndDrag(e);
        }

        /// <summary>
        /// This handler is specifically for physical touch screen support.  The keyboard window needs to
        /// be able to obtain the focus when a users selects a edit box for input.
        /// </summary>
        /// <param name="sender">Object raising the event.</param>
        /// <param name="touchEventArgs">Event context.</param>
        private void OnPreviewTouchDown(object sender, TouchEventArgs touchEventArgs)
        {
            // Touch activates the window here, while mouse clicks are kept from activating it by
            // FilterMessage.
            Activate();
        }
        #endregion

        #region Overrides

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The hook can only be added once the native window exists, which is why it is
            // installed here.
            var source = (HwndSource) PresentationSource.FromVisual(this);
            if (source != null) source.AddHook(FilterMessage);
        }

        private IntPtr FilterMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Answering MA_NOACTIVATE stops mouse clicks on the keyboard from activating it. Every
            // other message is left unhandled for default processing.
            if (msg == WM_MOUSEACTIVATE)
            {
                handled = true;
                return (IntPtr)MA_NOACTIVATE;
            }
            handled = false;
            return IntPtr.Zero;
        }
        #endregion
    }
}
