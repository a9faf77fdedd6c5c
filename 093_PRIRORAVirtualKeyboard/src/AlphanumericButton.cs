namespace PRIRORA.VirtualKeyboard
{
    using System.Windows;

    /// <summary>
    /// Standard keyboard key which changes character based upon the shift/caps state.
    /// </summary>
    public class AlphanumericButton : KeyboardButtonBase
    {
        #region Static Fields and Constants (2) 

        /// <summary>
        /// Lower-case character representation of the key.
        /// </summary>
        public static readonly DependencyProperty LowercaseKeyProperty;

        /// <summary>
        /// Upper-case character representation of the key.
        /// </summary>
        public static readonly DependencyProperty UppercaseKeyProperty;

        #endregion Static Fields and Constants 

        #region Constructors (1) 

        /// <summary>
        /// Static constructor to setup the DefaultStyleKeyProperty.
        /// </summary>
        static AlphanumericButton()
        {
            // Both key properties default to an empty string rather than null, so a key with no
            // letter assigned reads back as empty.
            LowercaseKeyProperty = DependencyProperty.Register(
                "LowercaseKey",
                typeof(string),
                typeof(AlphanumericButton),
                new UIPropertyMetadata(string.Empty));
            UppercaseKeyProperty = DependencyProperty.Register(
                "UppercaseKey",
                typeof(string),
                typeof(AlphanumericButton),
                new UIPropertyMetadata(string.Empty));

            // Overriding the default style key makes WPF look up the theme style keyed on this
            // type instead of the base button style; without it the key renders with the inherited
            // template.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(AlphanumericButton),
                new FrameworkPropertyMetadata(typeof(AlphanumericButton)));
        }

        #endregion Constructors 

        #region Public Properties (2) 

        /// <summary>
        /// Gets or sets LowercaseKey.
        /// </summary>
        /// <value>
        /// The lowercase key.
        /// </value>
        public string LowercaseKey
        {
            get { return (string)GetValue(LowercaseKeyProperty); }
            set { SetValue(LowercaseKeyProperty, value); }
        }

        /// <summary>
        /// Gets or sets UppercaseKey.
        /// </summary>
        /// <value>
        /// The uppercase key.
        /// </value>
        public string UppercaseKey
        {
            get { return (string)GetValue(UppercaseKeyProperty); }
            set { SetValue(UppercaseKeyProperty, value); }
        }

        #endregion Public Properties 

        #region Public Methods (1) 

        /// <summary>
        /// Sends the key to the active window.
        /// </summary>
        public override void SendKey()
        {
            // GetKeyboardInputControl runs before the text is sent, and a null owner means there is no
            // target to type into, so nothing is sent.
            var owner = KeyboardWindow.Instance.GetKeyboardInputControl();
            if (owner != null)
            {
                // Sends the displayed Content, not LowercaseKey or UppercaseKey, so the case that
                // reaches the target is whatever the template currently shows; null Content would
                // throw here.
                SendKeys.Send(owner, Content.ToString());
                // Shift is cleared only after a character was actually sent, so a press with no
                // target keeps the pending shift.
                CommonKeyboard.CancelShiftCallback();
            }
        }

        #endregion Public Methods 
    }
}
