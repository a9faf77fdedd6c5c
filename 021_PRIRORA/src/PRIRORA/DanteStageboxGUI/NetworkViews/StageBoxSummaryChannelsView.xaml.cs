using System.Windows.Controls;

namespace PRIRORA.DanteStageboxGUI.NetworkViews
{
    public partial class StageBoxSummaryChannelsView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; selection changes inside it are stopped from reaching
        /// enclosing selectors.
        /// </summary>
        public StageBoxSummaryChannelsView()
        {
            InitializeComponent();
        }

        #region Event Handlers

        /// <summary>
        /// Stops the selection change from bubbling up to parent selectors.
        /// </summary>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }
        #endregion

    }


}
