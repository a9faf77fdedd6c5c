namespace PRIRORA.VirtualKeyboard
{
    using System.Windows;

    /// <summary>
    /// Static keyboard key.
    /// </summary>
    public class CommonButton : KeyboardButtonBase
    {
        #region Static Fields and Constants (1) 

        /// <summary>
        /// Static content of the key.
        /// </summary>
        public static readonly DependencyProperty KeyProperty;

        #endregion Static Fields and Constants 

        #region Constructors (1) 

        /// <summary>
        /// Static constructor to setup the DefaultStyleKeyProperty.
        /// </summary>
        static CommonButton()
        {
            // An empty default means a fixed key with no Key set sends nothing.
            KeyProperty = DependencyProperty.Register(
                "Key",
                typeof(string),
                typeof(CommonButton),
                new UIPropertyMetadata(string.Empty));

            // Points the style lookup at this type so fixed keys get their own template.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(CommonButton),
                new FrameworkPropertyMetadata(typeof(CommonButton)));
        }

        #endregion Constructors 

        #region Public Properties (1) 

        /// <summary>
        /// Gets or sets Key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public string Key
        {
            get { return (string)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        #endregion Public Properties 

        #region Public Methods (1) 

        /// <summary>
        /// Sends the key to the active window.
        /// </summary>
        public override void SendKey()
        {
            // GetKeyboardInputControl runs even when Key is empty, so pressing an unassigned fixed key
            // still has that effect.
            var owner = KeyboardWindow.Instance.GetKeyboardInputControl();
            // Both a missing owner and an empty or null Key make the press a no-op.
            if (owner != null && !string.IsNullOrEmpty(Key))
            {
                // Unlike AlphanumericButton, the shift state is left as is after sending.
                SendKeys.Send(owner, Key);
            }
        }

        #endregion Public Methods 
    }
}
