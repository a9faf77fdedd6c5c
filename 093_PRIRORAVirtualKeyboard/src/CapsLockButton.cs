namespace PRIRORA.VirtualKeyboard
{
    using System.Windows;

    /// <summary>
    /// Keyboard key which reflects the caps lock state.
    /// </summary>
    public class CapsLockButton : CommonButton
    {
        #region Static Fields and Constants (1) 

        /// <summary>
        /// Caps lock state of the key.
        /// </summary>
        public static readonly DependencyProperty CapsLockStatusProperty;

        #endregion Static Fields and Constants 

        #region Constructors (1) 

        /// <summary>
        /// Static constructor to setup the DefaultStyleKeyProperty.
        /// </summary>
        static CapsLockButton()
        {
            // New buttons start in the Lowercase state until a state is set or bound.
            CapsLockStatusProperty = DependencyProperty.Register(
                "CapsLockStatus",
                typeof(CapsLockState),
                typeof(CapsLockButton),
                new PropertyMetadata(CapsLockState.Lowercase));

            // The caps key gets its own theme style, which is where its look can react to
            // CapsLockStatus.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(CapsLockButton),
                new FrameworkPropertyMetadata(typeof(CapsLockButton)));
        }

        #endregion Constructors 

        #region Public Properties (1) 

        /// <summary>
        /// Gets or sets CapsLockStatus.
        /// </summary>
        /// <value>
        /// The caps lock status.
        /// </value>
        public CapsLockState CapsLockStatus
        {
            // The cast assumes only CapsLockState values are ever stored, which the registered
            // property type enforces.
            get { return (CapsLockState)GetValue(CapsLockStatusProperty); }
            set { SetValue(CapsLockStatusProperty, value); }
        }

        #endregion Public Properties 
    }
}
