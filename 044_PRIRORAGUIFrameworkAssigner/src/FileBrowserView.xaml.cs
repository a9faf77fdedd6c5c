using PRIRORA.VirtualKeyboard;
using System.Windows;
using System.Windows.Input;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for FileBrowserView.xaml
    /// </summary>
    public partial class FileBrowserView
    {
        /// <summary>
        /// Holds the selection captured at load so it can be put back once if focus leaves with
        /// nothing selected; cleared after one restore.
        /// </summary>
        object _lastSelectedItem;

        public FileBrowserView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            // Restoring on focus loss covers a tap elsewhere on the panel that clears the list
            // selection.
            FileBrowserList.LostKeyboardFocus += FileBrowserListOnLostKeyboardFocus;
        }

        public static readonly DependencyProperty FileListStyleProperty =
            DependencyProperty.Register("FileListStyle", typeof (Style), typeof (FileBrowserView), new PropertyMetadata(default(Style)));

        public static readonly DependencyProperty DisplayColumnHeadersProperty =
            DependencyProperty.Register("DisplayColumnHeaders", typeof (bool), typeof (FileBrowserView), new PropertyMetadata(default(bool)));

        /// <summary>
        /// Retain the last selection item in this INSTANCE of the control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _lastSelectedItem = FileBrowserList.SelectedItem;
        }
         
        /// <summary>
        /// Restores the last selection if there is not selection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="keyboardFocusChangedEventArgs"></param>
        void FileBrowserListOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            // Only single-select lists are restored; with multiple selection one stored item could
            // not stand for the whole selection.
            if (_lastSelectedItem != null && FileBrowserList.SelectedItem == null && FileBrowserList.SelectionMode == System.Windows.Controls.SelectionMode.Single)
            {
                FileBrowserList.SelectedItem = _lastSelectedItem;
                // Cleared so the restore happens at most once per load; a later empty selection
                // stays empty.
                _lastSelectedItem = null;
            }
        }
        /// <summary>
        /// Use to set the ScrollViewer style. 
        /// </summary>
        public Style FileListStyle
        {
            get { return (Style)GetValue(FileListStyleProperty); }
            set { SetValue(FileListStyleProperty, value); }
        }

        /// <summary>
        /// Sets the visibility of the column headers in the file browser list.
        /// </summary>
        public bool DisplayColumnHeaders
        {
            get { return (bool) GetValue(DisplayColumnHeadersProperty); }
            set { SetValue(DisplayColumnHeadersProperty, value); }
        }

        private void NewDirButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens the on-screen keyboard bound to the new directory textbox, since a touch panel
            // has no physical keyboard.
            KeyboardWindow.ShowKeyboard(NewDirTextbox);
        }
    }
}
