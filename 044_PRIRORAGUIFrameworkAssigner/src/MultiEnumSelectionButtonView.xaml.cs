/*
 * Code-behind for a button view that acts as a toggle for a context menu. Each click flips
 * IsChecked. OnCheckedChanged then opens the sender button's menu to the left while IsChecked is
 * true, and closes it otherwise. Init hooks the menu's Closed event, so a menu closed by any means
 * resets IsChecked to false and the toggle stays in step with the menu. The title, content and
 * view-model properties hold no logic here and only carry values.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using UIFramework.Assigner;

    /// <summary>
    /// Interaction logic for MultiEnumSelectionButtonView.xaml
    /// </summary>
    [StyleTypedProperty(Property = "ContextMenuStyle", StyleTargetType = typeof(WpfCustomControls.TouchContextMenu))]
    public partial class MultiEnumSelectionButtonView
    {
        public MultiEnumSelectionButtonView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Defaults to false, so the menu starts closed. This is the state shared by the click
        /// toggle, OnCheckedChanged and the Closed handler.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool), typeof(MultiEnumSelectionButtonView), new PropertyMetadata(default(bool)));

        public static readonly DependencyProperty MultiEnumSelectionViewModelProperty = DependencyProperty
            .Register("MultiEnumSelectionViewModel", typeof(IHasEnumSelectionViewModels), typeof(MultiEnumSelectionButtonView), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonTitleProperty = DependencyProperty.Register(
            "ButtonTitle", typeof(string), typeof(MultiEnumSelectionButtonView), new PropertyMetadata(String.Empty));

        public static readonly DependencyProperty ButtonContentProperty = DependencyProperty.Register(
            "ButtonContent", typeof(string), typeof(MultiEnumSelectionButtonView), new PropertyMetadata(String.Empty));

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public IHasEnumSelectionViewModels MultiEnumSelectionViewModel
        {
            get => (IHasEnumSelectionViewModels)GetValue(MultiEnumSelectionViewModelProperty);
            set => SetValue(MultiEnumSelectionViewModelProperty, value);
        }

        public string ButtonTitle
        {
            get => (string)GetValue(ButtonTitleProperty);
            set => SetValue(ButtonTitleProperty, value);
        }

        public string ButtonContent
        {
            get => (string)GetValue(ButtonContentProperty);
            set => SetValue(ButtonContentProperty, value);
        }

        /// <summary>
        /// The click flips the state rather than setting it to true, so a second click turns
        /// IsChecked back from true to false.
        /// </summary>
        private void Button_Clicked(object sender, RoutedEventArgs e)
        {
            this.ToggleIsChecked();
        }

        /// <summary>
        /// The sender is expected to be the templated PriroraButton, whose context menu is
        /// attached through MultiEnumSelectionContextMenuService. A sender of any other type, or
        /// one without a menu, throws here.
        /// </summary>
        protected void OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            // Placement is set again each time just before opening, so the menu always appears on
            // the left of the button.
            if (this.IsChecked)
            {
                ((WpfCustomControls.PriroraButton)sender).ContextMenu.Placement = PlacementMode.Left;
                ((WpfCustomControls.PriroraButton)sender).ContextMenu.IsOpen = true;
            }
            else
            {
                ((WpfCustomControls.PriroraButton)sender).ContextMenu.IsOpen = false;
            }
        }

        private void ToggleIsChecked()
        {
            this.IsChecked = !this.IsChecked;
        }

        /// <summary>
        /// The sender is cast without a check, so it must be a PriroraButton whose ContextMenu is
        /// already set. Each call adds one more Closed handler, which has no further effect because
        /// the handler only sets false.
        /// </summary>
        protected void Init(object sender, RoutedEventArgs e)
        {
            ((WpfCustomControls.PriroraButton)sender).ContextMenu.Closed += this.ContextMenu_OnClosed;
        }

        /// <summary>
        /// Without this reset, a menu dismissed some other way would leave IsChecked true, and the
        /// next click would only flip it back to false.
        /// </summary>
        protected void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            this.IsChecked = false;
        }
    }
}
