/*
 * A HoldButtonView whose button acts in two ways depending on how long it is held. A short press
 * runs the press command of the button's LED switch view model, but only when that view model
 * reports valid input. A long hold opens the button's context menu to its left. While the menu is
 * open, the next short press just closes it. Both handlers need the HoldButton to have a context
 * menu, as the one the multi-switch service attaches, and throw when none is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JetBrains.Annotations;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner {
    [StyleTypedProperty(Property = "ContextMenuStyle", StyleTargetType = typeof (TouchContextMenu))]
    public partial class MultiLedSwitchHoldButtonView : HoldButtonView {
        public static readonly DependencyProperty AlwaysEnabledForInputProperty = DependencyProperty.Register(
            "AlwaysEnabledForInput", typeof (bool), typeof (HoldButtonView), new PropertyMetadata(false));

        public bool AlwaysEnabledForInput {
            get => (bool) GetValue(AlwaysEnabledForInputProperty);
            set => SetValue(AlwaysEnabledForInputProperty, value);
        }

        /// <summary>
        /// The source of the LED switch view models for this view; null by default.
        /// </summary>
        public static readonly DependencyProperty MultiSwitchViewModelProperty =
            DependencyProperty.Register(
                "MultiSwitchViewModel", typeof (IHasLedSwitchViewModels), typeof (MultiLedSwitchHoldButtonView),
                new PropertyMetadata(null));

        public IHasLedSwitchViewModels MultiSwitchViewModel {
            get => (IHasLedSwitchViewModels) GetValue(MultiSwitchViewModelProperty);
            set => SetValue(MultiSwitchViewModelProperty, value);
        }

        public MultiLedSwitchHoldButtonView() : base() {
            InitializeComponent();
        }

        private void Button_PressReleased(object sender, RoutedEventArgs e) {
            var button = (HoldButton)sender;
            // Checked before anything else so a button without a menu fails loudly instead of
            // quietly doing nothing.
            if (button.ContextMenu == null)
                throw new NullReferenceException("HoldButton ContextMenu was null");
            
            // A short press while the menu is open only closes the menu and returns, so closing
            // the menu never also fires the switch.
            if (button.ContextMenu.IsOpen) {
                button.ContextMenu.IsOpen = false;
                return;
            }

            // The property pattern matches only an LedSwitchAssignerControlViewModel whose
            // InputValid is InputValidity.InputValid; any other DataContext, or invalid input,
            // makes the press a no-op.
            if (button.DataContext is LedSwitchAssignerControlViewModel { InputValid: InputValidity.InputValid } viewModel) {
                viewModel.ActualPressCommand.Execute(null);
            }
        }

        private void Button_HoldReleased(object sender, RoutedEventArgs e) {
            var button = (HoldButton)sender;
            if (button.ContextMenu == null)
                throw new NullReferenceException("HoldButton ContextMenu was null");
            // Placement is set on each open, so the menu always opens to the left of the button.
            button.ContextMenu.Placement = PlacementMode.Left;
            button.ContextMenu.IsOpen = true;
        }
    }
}
