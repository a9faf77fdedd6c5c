/*
 * Code-behind for a toggle button that opens a context menu on a side chosen by ArrowPosition. A
 * click flips IsChecked. OnCheckedChanged opens the sender's menu while IsChecked is true and
 * closes it otherwise. Init hooks the menu's Closed event, so any close resets IsChecked to false.
 * These handlers look up the menu with as and ?. and simply return when the sender has none.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System;
    using System.Windows;
    using UIFramework.Assigner;

    /// <summary>
    /// Interaction logic for MultiLedSwitchButtonView.xaml
    /// </summary>
    [StyleTypedProperty(Property = "ContextMenuStyle", StyleTargetType = typeof(WpfCustomControls.TouchContextMenu))]
    public partial class MultiLedSwitchButtonView
    {
        public MultiLedSwitchButtonView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Defaults to false. It is shared by the click toggle and the Closed handler, and
        /// OnCheckedChanged reads it to choose between opening and closing.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool), typeof(MultiLedSwitchButtonView), new PropertyMetadata(default(bool)));

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// Defaults to true, unlike the other flags here. The code-behind itself never reads it.
        /// </summary>
        public static readonly DependencyProperty ShowButtonTitleProperty = DependencyProperty.Register(
            "ShowButtonTitle", typeof(bool), typeof(MultiLedSwitchButtonView), new PropertyMetadata(true));

        public bool ShowButtonTitle
        {
            get => (bool)GetValue(ShowButtonTitleProperty);
            set => SetValue(ShowButtonTitleProperty, value);
        }

        /// <summary>
        /// The code-behind only tells Left apart; Right and TopRight lead to the same placement.
        /// </summary>
        public enum ContextMenuArrowPosition
        {
            Left,
            Right,
            TopRight
        }

        /// <summary>
        /// Defaults to Left, so without a setting the menu opens to the left, as in the other
        /// button views.
        /// </summary>
        public static readonly DependencyProperty ArrowPositionProperty = DependencyProperty
            .Register("ArrowPosition", typeof(ContextMenuArrowPosition), typeof(MultiLedSwitchButtonView), new PropertyMetadata(ContextMenuArrowPosition.Left));

        public ContextMenuArrowPosition ArrowPosition
        {
            get => (ContextMenuArrowPosition)GetValue(ArrowPositionProperty);
            set => SetValue(ArrowPositionProperty, value);
        }

        public static readonly DependencyProperty MultiSwitchViewModelProperty = DependencyProperty
            .Register("MultiSwitchViewModel", typeof(IHasLedSwitchViewModels), typeof(MultiLedSwitchButtonView), new PropertyMetadata(null));

        public IHasLedSwitchViewModels MultiSwitchViewModel
        {
            get => (IHasLedSwitchViewModels)GetValue(MultiSwitchViewModelProperty);
            set => SetValue(MultiSwitchViewModelProperty, value);
        }

        public static readonly DependencyProperty ButtonContentProperty = DependencyProperty.Register(
            "ButtonContent", typeof(string), typeof(MultiLedSwitchButtonView), new PropertyMetadata(String.Empty));

        public string ButtonContent
        {
            get => (string)GetValue(ButtonContentProperty);
            set => SetValue(ButtonContentProperty, value);
        }

        public static readonly DependencyProperty ButtonTitleProperty = DependencyProperty.Register(
            "ButtonTitle", typeof(string), typeof(MultiLedSwitchButtonView), new PropertyMetadata(String.Empty));

        public string ButtonTitle
        {
            get => (string)GetValue(ButtonTitleProperty);
            set => SetValue(ButtonTitleProperty, value);
        }

        private void Button_Clicked(object sender, RoutedEventArgs e)
        {
            this.ToggleIsChecked();
        }

        /// <summary>
        /// A sender that is not a PriroraButton, or one without a context menu, is ignored rather
        /// than throwing.
        /// </summary>
        protected void OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.ContextMenu contextMenu = (sender as WpfCustomControls.PriroraButton)?.ContextMenu;
            if (contextMenu == null)
            {
                return;
            }
            if (this.IsChecked)
            {
                // Worked cases: Left gives PlacementMode.Left, while Right and TopRight both give
                // PlacementMode.Right.
                contextMenu.Placement = (ArrowPosition == ContextMenuArrowPosition.Left) ?
                    System.Windows.Controls.Primitives.PlacementMode.Left : System.Windows.Controls.Primitives.PlacementMode.Right;
                contextMenu.IsOpen = true;
            }
            else
            {
                contextMenu.IsOpen = false;
            }
        }

        protected void Init(object sender, RoutedEventArgs e)
        {
            // If the sender has no menu yet, nothing is hooked, and a menu attached later will not
            // reset IsChecked when it closes. Each call with a menu adds one more handler, which
            // has no further effect since the handler only sets false.
            System.Windows.Controls.ContextMenu contextMenu = (sender as WpfCustomControls.PriroraButton)?.ContextMenu;
            if (contextMenu != null)
            {
                contextMenu.Closed += this.ContextMenu_OnClosed;
            }
        }

        /// <summary>
        /// Keeps the toggle in step with a menu closed by other means. IsChecked goes back to
        /// false, so the next click sets it to true again instead of false.
        /// </summary>
        protected void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            this.IsChecked = false;
        }

        private void ToggleIsChecked()
        {
            this.IsChecked = !this.IsChecked;
        }
    }
}
