using System;
using System.ComponentModel;
using MixedFormatStageBox;
using MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    /// <summary>
    /// Represents an analogue input channel for accessing options.
    /// </summary>
    [ScopeNamePrefix("AnalogueInput.")]
    public class AnalogueInputChannelWithMicViewModel : ContainerViewModel, IOwnable, IInputChannelVm, IChannelVm, IHasMute, IHasPad, IHasMicLineSwitch, IHasMicGain, IHasGain, IHasLineGain, IHasSignalLevel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogueInputChannelWithMicViewModel"/> class.
        /// </summary>
        public AnalogueInputChannelWithMicViewModel()
        {
            // Each control is created and registered as a child in one expression, so the property
            // and the child list always refer to the same instance. Ownership and MicViewModel are
            // exposed through interfaces, so they are cast back to ContainerViewModel to be
            // accepted here.
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                (Ownership = new AnalogueInputChannelWithMicOwnershipViewModel()) as ContainerViewModel,
                PadEnable = new LedSwitchAssignerControlViewModel(),
                MicLineSelect = new GenericEnumValueNameAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                (MicViewModel = new AnalogueInputChannelWithMicMicViewModel()) as ContainerViewModel);
            // Subscribed after AddChildren because MicLineSelect is only assigned inside that
            // call. Nothing here unsubscribes, so the handler lives as long as the control does.
            MicLineSelect.PropertyChanged += OnMicLineSelectPropertyChanged;
            
        }

        /// <summary>
        /// The three gain properties are computed from MicLineSelect.ValueName and have no backing
        /// fields, so bindings only refresh when this handler raises change notifications for them.
        /// </summary>
        private void OnMicLineSelectPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only a change of ValueName can alter which gain channel is current; other property
            // changes on the selector are ignored. The property names raised below must match the
            // property names exactly, or bindings will not refresh.
            if (args.PropertyName.Equals("ValueName"))
            {
                
                OnPropertyChanged("RealValVm");
                OnPropertyChanged("CurrentGain");
                OnPropertyChanged("CurrentGainLabel");
            }
        }

        /// <summary>
        /// Gets or sets the 0-based index of the channel on the device.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="LabelDisplayViewModel"/> which displays the channels name.
        /// </summary>
        [AssignableAnalogueInputWithMicControl("Name", AnalogueInputWithMicParameterId.Name1)]
        public LabelDisplayViewModel Name { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="ValueDisplayStringViewModel"/> representing the reset label.
        /// </summary>
        [AssignableAnalogueInputWithMicControl("Label", AnalogueInputWithMicParameterId.Name2)]
        public ValueDisplayStringViewModel Label { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="LedSwitchAssignerControlViewModel"/> representing the reset icon.
        /// </summary>
        [AssignableAnalogueInputWithMicControl("ResetLabel", AnalogueInputWithMicParameterId.ResetLabel)]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="AnalogueInputChannelWithMicOwnershipViewModel"/>.
        /// </summary>
        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        /// <summary>
        /// Gets or sets the pad control.
        /// </summary>
        /// <value>
        /// The pad control.
        /// </value>
        [AssignableAnalogueInputWithMicControl("Pad", AnalogueInputWithMicParameterId.Pad)]
        public LedSwitchAssignerControlViewModel PadEnable { get; private set; }

        /// <summary>
        /// Gets or sets the mic line.
        /// </summary>
        /// <value>
        /// The mic line.
        /// </value>
        [AssignableAnalogueInputWithMicControl("Mode", AnalogueInputWithMicParameterId.InputMode)]
        public EnumValueNameAssignerControlViewModel MicLineSelect { get; private set; }

        /// <summary>
        /// Gets or sets the mute control.
        /// </summary>
        /// <value>
        /// The mute control.
        /// </value>
        [AssignableAnalogueInputWithMicControl("Mute", AnalogueInputWithMicParameterId.Ownership)]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        /// <summary>
        /// Gets or sets the signal level indicator.
        /// </summary>
        /// <value>
        /// The signal level.
        /// </value>
        [AssignableAnalogueInputWithMicControl("SignalLevel", AnalogueInputWithMicParameterId.MeterSlot)]
        public MeterViewModel SignalLevel { get; private set; }

        /// <summary>
        /// Gets or sets the signal level clip flag.
        /// </summary>
        /// <value>
        /// The signal level clip flag.
        /// </value>
        [AssignableAnalogueInputWithMicControl("SignalLevelClipFlag", AnalogueInputWithMicParameterId.SignalOverload)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        /// <summary>
        /// Gets or sets the uncompensated signal clip flag.
        /// </summary>
        /// <value>
        /// The uncompensated signal clip flag.
        /// </value>
        [AssignableAnalogueInputWithMicControl("SignalClipFlag", AnalogueInputWithMicParameterId.UncompensatedClipFlag)]
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }

        /// <summary>
        ///     Gets the <see cref="IChannelGainVm" /> analogue input mic channel view model.
        /// </summary>
        [AssignableComponent("Mic")]
        public IChannelGainVm MicViewModel { get; private set; }

        /// <summary>
        /// This model has no line gain component, so the LINE mode resolves to null and every gain
        /// property reads as null while LINE is selected.
        /// </summary>
        public IChannelGainVm LineViewModel { get { return null; } }

        /// <summary>
        /// Picks the gain model for the selected mode by comparing ValueName with the enum member
        /// names. MIC gives MicViewModel, LINE gives LineViewModel (always null here), and any
        /// other name gives null. A null ValueName throws here, because Equals is called on it.
        /// </summary>
        private IChannelGainVm GetCurrentChannel()
        {
                if (MicLineSelect.ValueName.Equals(AnalogueInputMode.Mic.ToString()))
                {
                    return MicViewModel;
                }
                else if (MicLineSelect.ValueName.Equals(AnalogueInputMode.Line.ToString()))
                {
                    return LineViewModel;
                }
                else
                {
                    return null;
                }
        }

        /// <summary>
        /// Gets the real gain value.
        /// </summary>
        /// <value>
        /// The real gain value.
        /// </value>
        public RealValueViewModel RealValVm
        {
            // Null when no gain channel is current. Otherwise the chain after the channel is not
            // null-guarded, so Gain and its RealValueViewModel must be set.
            get
            {
                var gainHelper = GetCurrentChannel();

                // Only the channel itself is null-checked; a null Gain or RealValueViewModel on a
                // returned channel would throw.
                return gainHelper?.Gain.RealValueViewModel.Value;
            }
        }

        /// <summary>
        /// Gets the gain for display.
        /// </summary>
        /// <value>
        /// The gain for display.
        /// </value>
        public ISelectableRealValue CurrentGain
        {
            // Null in LINE or an unrecognised mode, so views bound to this must tolerate a missing
            // gain.
            get
            {
                var gainHelper = GetCurrentChannel();

                return gainHelper?.Gain;
            }
        }

        /// <summary>
        /// Gets the gain label for displaying.
        /// </summary>
        /// <value>
        /// The gain label for displaying.
        /// </value>
        public ValueDisplayStringViewModel CurrentGainLabel
        {
            // Follows the same mode rule as CurrentGain, so the label and the gain always come
            // from the same channel.
            get
            {
                var gainHelper = GetCurrentChannel();

                return gainHelper?.GainLabel;
            }
        }
    }
}
