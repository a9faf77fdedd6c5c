namespace PRIRORA.VirtualKeyboard
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for XAML/Code file AlphanumericKeyboard.xaml.
    /// </summary>
    public partial class AlphanumericKeyboard : KeyboardBase
    {
        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="AlphanumericKeyboard"/> class.
        /// </summary>
        public AlphanumericKeyboard()
        {
            // Named keys and handlers from the XAML are only wired up after this call, so nothing
            // may touch them before it.
            InitializeComponent();
        }

        #endregion Constructors 

        #region Private Methods (2) 

        /// <summary>
        /// Called when [ok action].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The OK key only raises the accepted event and types nothing into the target control.
            RaiseInputAcceptedEvent();
        }

        /// <summary>
        /// Called when [case state change].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        internal void OnCaseStateChange(object sender, RoutedEventArgs e)
        {
        }

        #endregion Private Methods 
    }
}
