/*
 * Decides whether the compensated clip LED is shown for the channel view model in the data
 * context, and clears lit clip flags when asked. Whenever the data context changes or the view is
 * loaded, the handler finds the channel's clip-flags object, subscribes to its local ownership
 * switch and records whether the channel is a compensated one. IsCompensatedClipLedVisible is then
 * true for compensated channels. For the other channels it follows the ownership LED, which
 * Owned_PropertyChanged keeps up to date. Unloaded drops the ownership and data-context
 * subscriptions, and Loaded restores them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DanteStageBoxGUI.ViewModels;
using PRIRORA.WpfCustomControls;
using MicGainValueViewModel = PRIRORA.DanteStageBoxGUI.ViewModels.MicGainValueViewModel;

namespace PRIRORA.DanteStageboxGUI.FocusViews.ParametersViews
{
    public partial class GainCompensationClipLedsView
    {
        /// <summary>
        /// LED state of the local ownership switch on the current clip-flags object; copied when
        /// the context changes and refreshed by Owned_PropertyChanged.
        /// </summary>
        private bool _currentOwner;
        /// <summary>
        /// The clip-flags object whose ownership event is subscribed, kept so the next context
        /// change or Unloaded can detach the handler from it.
        /// </summary>
        private IOwnable _currentOwnable;
        /// <summary>
        /// True when the context is one of the compensated gain view models; such channels show the
        /// compensated clip LED whatever the ownership state.
        /// </summary>
        private bool _compensationChannel;

        /// <summary>
        /// Construct an instance of the focus view.
        /// </summary>
        public GainCompensationClipLedsView()
        {
            InitializeComponent();

            //This is required so that the current view can update the internal
            //dependency property when the datacontext, i.e. object, is not an owner of
            //the parameter.
            DataContextChanged += GainCompensationView_DataContextChanged;
            // Unloaded and Loaded work as a pair to detach and restore the subscriptions as the
            // view leaves and re-enters the visual tree.
            Unloaded += OnUnloaded;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Subscribes again when the view returns to the tree and refreshes the ownership state
        /// from the current data context.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Removing before adding keeps a single DataContextChanged subscription: the
            // constructor already added one, and removing a handler that is not attached does
            // nothing.
            DataContextChanged -= GainCompensationView_DataContextChanged;
            DataContextChanged += GainCompensationView_DataContextChanged;
            // Runs the handler by hand with a null old value, because a data context set while the
            // view was unloaded reached no handler; this re-reads the ownership state and
            // re-subscribes the clip-flags event dropped in OnUnloaded.
            GainCompensationView_DataContextChanged(this, new DependencyPropertyChangedEventArgs(DataContextProperty, null, DataContext));
        }
        /// <summary>
        /// Stops ownership and context changes from updating the view while it is out of the tree;
        /// _currentOwnable keeps its reference, and the next handler run detaches from it again
        /// harmlessly.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_currentOwnable != null)
            {
                _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged -= Owned_PropertyChanged;
            }
            // OnLoaded subscribes again when the view is loaded once more.
            DataContextChanged -= GainCompensationView_DataContextChanged;
        }

        private void GainCompensationView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaches from the previous clip-flags object first, so the old channel's ownership
            // switch no longer drives this view after switching.
            if (_currentOwnable != null)
            {
                _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged -= Owned_PropertyChanged;
            }
            //changing mic channel
            if (e.NewValue is SB_16_12.ViewModels.MicGainValueViewModel)
            {
                // Each of the twelve type checks does the same steps: take SignalClipFlags as
                // IOwnable, subscribe to its ownership switch, copy its LED state, and set
                // _compensationChannel to true for compensated types and false for plain mic and
                // line types. If SignalClipFlags is not IOwnable, _currentOwnable becomes null and
                // both flags keep their previous values. The checks are separate ifs rather than
                // an else chain, so an object matching several types is handled by every matching
                // block and the last one decides the flags.
                _currentOwnable = ((SB_16_12.ViewModels.MicGainValueViewModel)e.NewValue).SignalClipFlags as IOwnable;
                if (_currentOwnable != null)
                {
                    _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged += Owned_PropertyChanged;
                    // Reads the state now so that visibility matches the new channel at once,
                    // instead of waiting for the next ownership change event.
                    _currentOwner = _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedState;
                    _compensationChannel = false;
                }
            }
            //changing line channel
            if (e.NewValue is SB_16_12.ViewModels.LineGainValueViewModel)
            {
                _currentOwnable = ((SB_16_12.ViewModels.LineGainValueViewModel)e.NewValue).SignalClipFlags as IOwnable;
                if (_currentOwnable != null)
                {
                    _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged += Owned_PropertyChanged;
                    _currentOwner = _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedState;
                    _compensationChannel = false;
                }
            }
            //changing compensated mic 16x12 channel
            if (e.NewValue is SB_16_12.ViewModels.CompensatedMicGainValueViewModel)
            {
                _currentOwnable = ((SB_16_12.ViewModels.CompensatedMicGainValueViewModel)e.NewValue).SignalClipFlags as IOwnable;
                if (_currentOwnable != null)
                {
                    _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged += Owned_PropertyChanged;
                    _currentOwner = _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedState;
                    // Marking the channel as compensated forces the compensated clip LED to be
                    // visible whatever the ownership state is.
                    _compensationChannel = true;
                }
            }
            //changing compensated line 16x12 channel
            if (e.NewValue is SB_16_12.ViewModels.CompensatedLineGainValueViewModel)
            {
                _currentOwnable = ((SB_16_12.ViewModels.CompensatedLineGainValueViewModel)e.NewValue).SignalClipFlags as IOwnable;
                if (_currentOwnable != null)
                {
                    _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged += Owned_PropertyChanged;
                    _currentOwner = _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedState;
                    _compensationChannel = true;
                }
            }
            //changing mic channel
            if (e.NewValue is SB_32_24.ViewModels.MicGainValueViewModel)
            {
                // The same mic, line and compensated checks repeat for the SB_32_24 view model
                // types, with the flags set as for their SB_16_12 counterparts.
                _currentOwnable = ((SB_32_24.ViewModels.MicGainValueViewModel)e.NewValue).SignalClipFlags as IOwnable;
                if (_currentOwnable != null)
                {
                    _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged += Owned_PropertyChanged;
                    _currentOwner = _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedState;
                    _compensationChannel = false;
                }
            }
            //changing line channel
            if (e.NewValue is SB_32_24.ViewModels.LineGainValueViewModel)
            {
                _currentOwnable = ((SB_32_24.ViewModels.LineGainValueViewModel)e.NewValue).SignalClipFlags as IOwnable;
                if (_currentOwnable != null)
                {
                    _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged += Owned_PropertyChanged;
                    _currentOwner = _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedState;
                    _compensationChannel = false;
                }
            }
            //changing compensated mic 32x24 channel
            if (e.NewValue is SB_32_24.ViewModels.CompensatedMicGainValueViewModel)
            {
                _currentOwnable = ((SB_32_24.ViewModels.CompensatedMicGainValueViewModel)e.NewValue).SignalClipFlags as IOwnable;
                if (_currentOwnable != null)
                {
                    _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged += Owned_PropertyChanged;
                    _currentOwner = _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedState;
                    _compensationChannel = true;
                }
            }
            //changing compensated line 32x24 channel
            if (e.NewValue is SB_32_24.ViewModels.CompensatedLineGainValueViewModel)
            {
                _currentOwnable = ((SB_32_24.ViewModels.CompensatedLineGainValueViewModel)e.NewValue).SignalClipFlags as IOwnable;
                if (_currentOwnable != null)
                {
                    _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged += Owned_PropertyChanged;
                    _currentOwner = _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedState;
                    _compensationChannel = true;
                }
            }
            //changing compensated mic channel
            if (e.NewValue is CompensatedMicGainValueViewModel)
            {
                // The last four checks cover the gain view models named without an SB_ prefix;
                // MicGainValueViewModel here is the alias for the DanteStageBoxGUI.ViewModels
                // type.
                _currentOwnable = ((CompensatedMicGainValueViewModel)e.NewValue).SignalClipFlags as IOwnable;
                if (_currentOwnable != null)
                {
                    _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged += Owned_PropertyChanged;
                    _currentOwner = _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedState;
                    _compensationChannel = true;
                }
            }
            //changing compensated line channel
            if (e.NewValue is CompensatedLineGainValueViewModel)
            {
                _currentOwnable = ((CompensatedLineGainValueViewModel)e.NewValue).SignalClipFlags as IOwnable;
                if (_currentOwnable != null)
                {
                    _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged += Owned_PropertyChanged;
                    _currentOwner = _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedState;
                    _compensationChannel = true;
                }
            }
            //changing mic channel
            if (e.NewValue is MicGainValueViewModel)
            {
                _currentOwnable = ((MicGainValueViewModel)e.NewValue).SignalClipFlags as IOwnable;
                if (_currentOwnable != null)
                {
                    _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged += Owned_PropertyChanged;
                    _currentOwner = _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedState;
                    _compensationChannel = false;
                }
            }
            //changing line channel
            if (e.NewValue is LineGainValueViewModel)
            {
                _currentOwnable = ((LineGainValueViewModel)e.NewValue).SignalClipFlags as IOwnable;
                if (_currentOwnable != null)
                {
                    _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedStateChanged += Owned_PropertyChanged;
                    _currentOwner = _currentOwnable.Ownership.LocalOwnershipSwitch.BoolLedState;
                    _compensationChannel = false;
                }
            }

            // Example: a plain mic channel whose ownership LED is off gives false || false, so the
            // property is false, while a compensated line channel gives true. If the new context
            // matches none of the types, null included, the fields keep their earlier values and
            // the result is recomputed from them.
            IsCompensatedClipLedVisible = _compensationChannel || _currentOwner;
        }

        private void Owned_PropertyChanged(object sender, EventArgs eventArgs)
        {
            // Only a LedSwitchAssignerControlViewModel sender is handled; any other sender leaves
            // the visibility unchanged.
            var control = sender as LedSwitchAssignerControlViewModel;
            if (control != null)
            {
                // Takes the new state from the sender and recomputes with the unchanged
                // compensation flag; for a plain channel, the LED turning on moves the visibility
                // from false to true.
                _currentOwner = control.BoolLedState;
                IsCompensatedClipLedVisible = _compensationChannel || _currentOwner;
            }
        }

        /// <summary>
        /// Registered under the same name as its CLR wrapper so XAML can bind to it; it stays false
        /// until the data-context handler first sets it.
        /// </summary>
        public static readonly DependencyProperty IsCompensatedClipLedVisibleProperty =
            DependencyProperty.Register("IsCompensatedClipLedVisible", typeof(bool), typeof(GainCompensationClipLedsView), new PropertyMetadata(false));

        public bool IsCompensatedClipLedVisible
        {
            get { return (bool)GetValue(IsCompensatedClipLedVisibleProperty); }
            set { SetValue(IsCompensatedClipLedVisibleProperty, value); }
        }

        private void NetIoInputClearFlags_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the sender is a PriroraButton whose data context implements
            // IHasGainCompensation; otherwise the click does nothing.
            var button = sender as PriroraButton;
            if (button != null)
            {
                // ReSharper disable once PossibleNullReferenceException
                if (button.DataContext is IHasGainCompensation view)
                {
                    var clipFlags = view.SignalClipFlags;
                    if (clipFlags != null)
                    {
                        // Each flag is sent off only when it exists and is lit, so unlit flags get
                        // no SendOff call.
                        if (clipFlags.CompensatedSignalClipFlag != null && clipFlags.CompensatedSignalClipFlag.BoolLedState)
                        {
                            clipFlags.CompensatedSignalClipFlag.SendOff();
                        }

                        if (clipFlags.UncompensatedSignalClipFlag != null && clipFlags.UncompensatedSignalClipFlag.BoolLedState)
                        {
                            clipFlags.UncompensatedSignalClipFlag.SendOff();
                        }

                        // A third, signal-level clip flag is cleared only when the clip-flags
                        // object also implements IHasSignalLevel.
                        if (clipFlags is IHasSignalLevel)
                        {
                            var vm = (IHasSignalLevel)clipFlags;
                            if (vm.SignalLevelClipFlag != null && vm.SignalLevelClipFlag.BoolLedState)
                            {
                                vm.SignalLevelClipFlag.SendOff();
                            }
                        }
                    }
                }
            }
        }
    }
}
