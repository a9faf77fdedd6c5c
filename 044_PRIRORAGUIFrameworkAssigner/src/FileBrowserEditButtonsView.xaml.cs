/*
 * Code-behind for a file browser's edit buttons; the rename button opens the on-screen keyboard on
 * RenameTextBox.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.VirtualKeyboard;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for FileBrowserEditButtonsView.xaml
    /// </summary>
    public partial class FileBrowserEditButtonsView : UserControl
    {
        public FileBrowserEditButtonsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The keyboard title quotes RenameStr only when DataContext is a
        /// DualPaneFileBrowserViewModel; otherwise the title passed is null.
        /// </summary>
        private void RenameButton_OnClick(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as DualPaneFileBrowserViewModel;
            string title = null;
            if (viewModel != null)
            {
                title = "Rename '" + viewModel.RenameStr + "'";
            }
            KeyboardWindow.ShowKeyboard(this.RenameTextBox, null, KeyboardWindow.VirtualKeyboardPositioningMode.Default, title, false);
        }
    }
}
