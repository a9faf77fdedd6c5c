/*
 * A firmware update panel whose DataContext is expected to be an UpdateViewModel and whose per-row
 * update buttons are HoldButtons in a DataGrid. Releasing a hold on a button resolves which row it
 * sits in and asks the view model to update that row's index. The touch handlers turn touch down,
 * up and leave into the matching mouse events raised on the same button, so its mouse-driven hold
 * handling also works under touch. Four style properties let the host restyle the grid, buttons,
 * hold buttons and text blocks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.UIFramework.Assigner.Versioning;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner {
    public partial class FirmwareUpdateControl : UserControl {
        public FirmwareUpdateControl() {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Null whenever DataContext is missing or is not an UpdateViewModel; the cast does not
        /// throw.
        /// </summary>
        public UpdateViewModel ViewModel => DataContext as UpdateViewModel;

        /// <summary>
        /// Each default is an empty Style for the named control type. Being metadata defaults, one
        /// Style instance is shared by every FirmwareUpdateControl that leaves the property unset.
        /// </summary>
        public static readonly DependencyProperty DataGridStyleProperty = DependencyProperty.Register(
            "DataGridStyle", typeof (Style), typeof (FirmwareUpdateControl), new PropertyMetadata(new Style(typeof(DataGrid))));

        public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register(
            "ButtonStyle", typeof(Style), typeof(FirmwareUpdateControl), new PropertyMetadata(new Style(typeof(PriroraButton))));

        public static readonly DependencyProperty HoldButtonStyleProperty = DependencyProperty.Register(
            "HoldButtonStyle", typeof (Style), typeof (FirmwareUpdateControl), new PropertyMetadata(new Style(typeof(HoldButton))));

        public static readonly DependencyProperty ContentTextBlockStyleProperty = DependencyProperty.Register(
            "ContentTextBlockStyle", typeof (Style), typeof (FirmwareUpdateControl), new PropertyMetadata(new Style(typeof(TextBlock))));

        public Style DataGridStyle { 
            get { return (Style) GetValue(DataGridStyleProperty);}
            set { SetValue(DataGridStyleProperty, value); }
        }

        public Style ButtonStyle {
            get { return (Style)GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }

        public Style HoldButtonStyle {
            get { return (Style)GetValue(HoldButtonStyleProperty); }
            set { SetValue(HoldButtonStyleProperty, value); }
        }

        public Style ContentTextBlockStyle {
            get { return (Style)GetValue(ContentTextBlockStyleProperty); }
            set { SetValue(ContentTextBlockStyleProperty, value); }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
            if (DataContext == null) return;
            var _ = ViewModel;
        }

        /// <summary>
        /// GetRowContainingElement climbs from the button to its DataGridRow; a button outside any
        /// row leaves row null and nothing happens. For a button in the third row, GetIndex returns
        /// 2 and DoUpdate(2) runs.
        /// </summary>
        private void UpdateButton_HoldReleased(object sender, RoutedEventArgs e) {
            var row = DataGridRow.GetRowContainingElement(sender as FrameworkElement);
            if (row != null) {
                ViewModel.DoUpdate(row.GetIndex());
            }
        }

        private void UpdateButton_OnTouchDown(object sender, TouchEventArgs e) {
            if (sender is HoldButton button) {
                // Marking the touch handled comes before raising the mouse event, so the touch
                // does not also travel up the tree on its own.
                e.Handled = true;
                // The synthetic left-button-down uses the primary mouse device and the current
                // tick count, and sets this control as its source; the button then reacts as if it
                // had been pressed with a mouse.
                button.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left) { RoutedEvent = MouseLeftButtonDownEvent, Source = this });
            }
        }

        private void UpdateButton_OnTouchUp(object sender, TouchEventArgs e) {
            if (sender is HoldButton button) {
                e.Handled = true;
                button.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left) { RoutedEvent = MouseLeftButtonUpEvent, Source = this });
            }
        }

        private void UpdateButton_OnTouchLeave(object sender, TouchEventArgs e) {
            if (sender is HoldButton button) {
                e.Handled = true;
                // Leave is forwarded as MouseLeave rather than a button-up, so the hold state is
                // treated as the pointer moving off the button and not as a release.
                button.RaiseEvent(new MouseEventArgs(Mouse.PrimaryDevice, Environment.TickCount) { RoutedEvent = MouseLeaveEvent, Source = this });
            }
        }
    }
}
