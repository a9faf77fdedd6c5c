/*
 * Code-behind for the load and save buttons view. It exposes two styles, one for ordinary buttons
 * and one for hold buttons, and handles the Save As click by opening the virtual keyboard. The
 * StyleTypedProperty attributes tell designers which control types those two styles target. The
 * keyboard's title and prefilled file name come from the DataContext when it is a
 * LoadSaveButtonsViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.VirtualKeyboard;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for LoadSaveButtonsView.xaml
    /// </summary>
    [StyleTypedProperty(Property = "ButtonStyle", StyleTargetType = typeof(PriroraButton))]
    [StyleTypedProperty(Property = "HoldButtonStyle", StyleTargetType = typeof(HoldButton))]
    public partial class LoadSaveButtonsView : UserControl
    {
        public LoadSaveButtonsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the hold buttons style
        /// </summary>
        public static readonly DependencyProperty HoldButtonStyleProperty =
            DependencyProperty.Register("HoldButtonStyle", typeof (Style), typeof (LoadSaveButtonsView), new UIPropertyMetadata(default(Style)));

        /// <summary>
        /// set the buttons style
        /// </summary>
        public static readonly DependencyProperty ButtonStyleProperty =
            DependencyProperty.Register("ButtonStyle", typeof (Style), typeof (LoadSaveButtonsView), new UIPropertyMetadata(default(Style)));

        /// <summary>
        /// Defaults to null until a style is set.
        /// </summary>
        public Style HoldButtonStyle
        {
            get { return (Style) GetValue(HoldButtonStyleProperty); }
            set { SetValue(HoldButtonStyleProperty, value); }
        }

        public Style ButtonStyle
        {
            get { return (Style) GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }

        /// <summary>
        /// When DataContext is not a LoadSaveButtonsViewModel, the keyboard still opens, centred,
        /// with an empty title and no default name, and the typed text goes to SaveAsTextbox.
        /// </summary>
        void SaveAsButton_OnClick(object sender, RoutedEventArgs e)
        {
            string title = "";
            string defaultText = "";

            var vm = DataContext as LoadSaveButtonsViewModel;
            if (vm != null)
            {
                title = vm.SaveAsKeyboardTitle;
                defaultText = vm.DefaultSaveAsFileName;
            }

            KeyboardWindow.ShowKeyboard(SaveAsTextbox, defaultText, KeyboardWindow.VirtualKeyboardPositioningMode.Center, title, false);
        }
    }
}
