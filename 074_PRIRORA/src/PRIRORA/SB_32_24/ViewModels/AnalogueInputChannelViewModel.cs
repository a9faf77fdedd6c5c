/*
 * Presents one analogue input channel as a set of child controls, each tagged with an
 * AnalogueInputParameterId, and chooses which gain controls apply from the mic/line mode. The
 * constructor creates every child inside its AddChildren call and then listens to MicLineSelect.
 * When its ValueName changes, the channel raises change notices for RealValVm, CurrentGain and
 * CurrentGainLabel. Their getters go through GetSelectedGainVm to the Mic or Line gain view model,
 * or yield null when the mode matches neither.
 */
using System;
using System.ComponentModel;
using SB_32_24.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    /// <summary>
    /// Every property with a private setter is assigned once, inside the constructor's AddChildren
    /// arguments, so the children stay the same objects for the channel's lifetime.
    /// </summary>
    [ScopeNamePrefix("AnalogueInput.")]
    public class AnalogueInputChannelViewModel : ContainerViewModel, IOwnable, IInputChannelVm, IChannelVm, IHasAttention, IHasMute, IHasPad, IHasMicLineSwitch, IHasMicGain, IHasLineGain, IHasSignalLevel, IHasCompensationSignalClipFlags
    {
        public AnalogueInputChannelViewModel()
        {
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                Attention = new LedSwitchAssignerControlViewModel(),
                (Ownership = new AnalogueInputChannelOwnershipViewModel()) as AnalogueInputChannelOwnershipViewModel,
                PadEnable = new LedSwitchAssignerControlViewModel(),
                MicLineSelect = new GenericEnumValueNameAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                CompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                (LineViewModel = new AnalogueInputChannelLineViewModel(this)) as AnalogueInputChannelLineViewModel,
                (MicViewModel = new AnalogueInputChannelMicViewModel(this)) as AnalogueInputChannelMicViewModel
            );

            // Subscribing must come after AddChildren, because MicLineSelect is only assigned
            // inside that call's arguments.
            MicLineSelect.PropertyChanged += OnMicLineSelectPropertyChanged;
        }

        private void OnMicLineSelectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a ValueName change alters which gain view model is selected; other property
            // changes of the mode control are ignored.
            if (e.PropertyName.Equals(nameof(MicLineSelect.ValueName)))
            {
                // The three gain properties are computed on each read and raise nothing
                // themselves, so these calls make bindings re-read them; after a switch from Mic
                // to Line, CurrentGain then returns LineViewModel.Gain.
                OnPropertyChanged(nameof(RealValVm));
                OnPropertyChanged(nameof(CurrentGain));
                OnPropertyChanged(nameof(CurrentGainLabel));
            }
        }
        
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AnalogueInputControl(nameof(Name), AnalogueInputParameterId.Name)]
        public LabelDisplayViewModel Name { get; private set; }
        
        [AnalogueInputControl(nameof(Label), AnalogueInputParameterId.LocalLabel)]
        public ValueDisplayStringViewModel Label { get; private set; }
        
        [AnalogueInputControl(nameof(ResetLabel), AnalogueInputParameterId.ResetLabel)]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableComponent(nameof(Ownership))]
        public IOwnership Ownership { get; private set; }
        
        [AnalogueInputControl(nameof(Attention), AnalogueInputParameterId.Attention)]
        public LedSwitchAssignerControlViewModel Attention { get; private set; }

        /// <summary>
        /// The name given here, "Pad", differs from the property name PadEnable, just as "Mode"
        /// does for MicLineSelect.
        /// </summary>
        [AnalogueInputControl("Pad", AnalogueInputParameterId.PadState)]
        public LedSwitchAssignerControlViewModel PadEnable { get; private set; }

        [AnalogueInputControl("Mode", AnalogueInputParameterId.Mode)]
        public EnumValueNameAssignerControlViewModel MicLineSelect { get; private set; }

        [AnalogueInputControl(nameof(Mute), AnalogueInputParameterId.Mute)]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }
        
        [AnalogueInputControl(nameof(SignalLevel), AnalogueInputParameterId.MeterState)]
        public MeterViewModel SignalLevel { get; private set; }
        
        [AnalogueInputControl(nameof(SignalLevelClipFlag), AnalogueInputParameterId.SignalPresent)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }
        
        [AnalogueInputControl(nameof(UncompensatedSignalClipFlag), AnalogueInputParameterId.NoiseCompletedFlagState)]
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }
        
        [AnalogueInputControl(nameof(CompensatedSignalClipFlag), AnalogueInputParameterId.ClippedCompletedFlagState)]
        public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag { get; private set; }
        
        [AssignableComponent("Mic")]
        public IChannelGainVm MicViewModel { get; private set; }

        [AssignableComponent("Line")]
        public IChannelGainVm LineViewModel { get; private set; }

        /// <summary>
        /// Compares ValueName with the enum member names: "Mic" picks MicViewModel, "Line" picks
        /// LineViewModel, and any other text gives null.
        /// </summary>
        private IChannelGainVm GetSelectedGainVm()
        {
            if (MicLineSelect.ValueName.Equals(AnalogueInputMode.Mic.ToString()))
            {
                return MicViewModel;
            }
            if (MicLineSelect.ValueName.Equals(AnalogueInputMode.Line.ToString()))
            {
                return LineViewModel;
            }
            return null;
        }
        
        /// <summary>
        /// The null-conditional operator short-circuits the whole chain, so with no selected gain
        /// view model each of these three properties returns null.
        /// </summary>
        public RealValueViewModel RealValVm => GetSelectedGainVm()?.Gain.RealValueViewModel.Value;
        public ISelectableRealValue CurrentGain => GetSelectedGainVm()?.Gain;
        public ValueDisplayStringViewModel CurrentGainLabel => GetSelectedGainVm()?.GainLabel;
    }
}
