/*
 * Models one compensated analogue input channel of a stage box as a tree of child view models,
 * each bound by its attribute to a channel parameter. The constructor creates and registers every
 * child, then listens to the mic/line mode control. When that control's ValueName changes, the
 * channel re-announces RealValVm, CurrentGain and CurrentGainLabel. Those three are recomputed on
 * every read by picking the mic or the line gain view model from the current mode.
 */
using System.ComponentModel;

using DanteStageBoxGUI.ViewModels;
using PRIRORA.DanteStageBox;
using PRIRORA.NetworkTypes;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Input.")]
    public class CompensatedInputChannelVm
        : ContainerViewModel,
            IOwnable,
            IInputChannelVm, IChannelVm,
            IHasCompensationSignalClipFlags
        {
            public CompensatedInputChannelVm()
            {
                // Each property is assigned inside the argument list, so the children are created
                // and registered in one step. The Ownership, Line and Mic assignments have
                // interface-typed results, so the as-casts give back the concrete type that was
                // just created. The line and mic gain view models receive this channel while it is
                // still being constructed.
                AddChildren(
                    Name = new LabelDisplayViewModel(),
                    Label = new ValueDisplayStringViewModel(),
                    ResetLabel = new LedSwitchAssignerControlViewModel(),
                    Attention = new LedSwitchAssignerControlViewModel(),
                    (Ownership = new CompensatedInputChannelOwnershipViewModel()) as CompensatedInputChannelOwnershipViewModel,
                    PadEnable = new LedSwitchAssignerControlViewModel(),
                    MicLineSelect = new GenericEnumValueNameAssignerControlViewModel(),
                    Mute = new LedSwitchAssignerControlViewModel(),
                    SignalLevel = new MeterViewModel(),
                    SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                    CompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                    (LineViewModel = new CompensatedInputChannelLineVm(this)) as CompensatedInputChannelLineVm,
                    (MicViewModel = new CompensatedInputChannelMicVm(this)) as CompensatedInputChannelMicVm
                );
                // This must follow AddChildren, because MicLineSelect is only assigned while
                // AddChildren's arguments are evaluated. Subscribing earlier would dereference a
                // null property.
                MicLineSelect.PropertyChanged += OnMicLineSelectPropertyChanged;
            }
            private void OnMicLineSelectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the selected mode name matters; other property changes on the
            // control are ignored.
            if (e.PropertyName == nameof(MicLineSelect.ValueName))
            {
                // These names are plain strings and must match the computed properties below. If
                // one of those properties is renamed and this string is not, bindings keep showing
                // the old gain.
                OnPropertyChanged("RealValVm");
                OnPropertyChanged("CurrentGain");
                OnPropertyChanged("CurrentGainLabel");
            }
        }

        private int _channelNumber;

        [ScopeIndexSpecifierProperty] public int ChannelNumber
        {
            get => _channelNumber;
            set => _channelNumber = value;
        }

        [AssignableCompensatedAudioInputChannelControl("Name", CompensatedAudioInputChannelParameterId.Name)] public LabelDisplayViewModel Name { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("Label", CompensatedAudioInputChannelParameterId.Label)] public ValueDisplayStringViewModel Label { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("ResetLabel", CompensatedAudioInputChannelParameterId.ResetLabel)] public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableComponent("Ownership")] public IOwnership Ownership { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("Attention", CompensatedAudioInputChannelParameterId.Attention)] public LedSwitchAssignerControlViewModel Attention { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("Pad", CompensatedAudioInputChannelParameterId.Pad)] public LedSwitchAssignerControlViewModel PadEnable { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("Mode",CompensatedAudioInputChannelParameterId.Mode)] public EnumValueNameAssignerControlViewModel MicLineSelect { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("Mute",CompensatedAudioInputChannelParameterId.Mute)] public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("SignalLevel",CompensatedAudioInputChannelParameterId.Level)] public MeterViewModel SignalLevel { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("SignalLevelClipFlag",CompensatedAudioInputChannelParameterId.LevelClipFlag)] public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        /// <summary>
        /// Always null, because this channel creates and registers no uncompensated clip flag
        /// control.
        /// </summary>
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get { return null; } }

        [AssignableCompensatedAudioInputChannelControl("CompensatedSignalClipFlag",CompensatedAudioInputChannelParameterId.CompensatedSignalClipFlag)] public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag { get; private set; }

        [AssignableComponent("Mic")] public IChannelGainVm MicViewModel { get; private set; }

        [AssignableComponent("Line")] public IChannelGainVm LineViewModel { get; private set; }

        /// <summary>
        /// Compares the mode name with the enum member names: "Mic" gives MicViewModel, "Line"
        /// gives LineViewModel, and any other name gives null. ValueName is dereferenced, so it
        /// must be set before the gain properties are read.
        /// </summary>
        private IChannelGainVm GetRelevantViewModel() =>
            MicLineSelect.ValueName.Equals(nameof(AnalogueInputMode.Mic))
                ? MicViewModel
                : MicLineSelect.ValueName.Equals(nameof(AnalogueInputMode.Line))
                    ? LineViewModel
                    : (IChannelGainVm)null;

        /// <summary>
        /// Null when no mode matches. Only the first step is null-guarded, so the selected view
        /// model's Gain must not be null.
        /// </summary>
        public RealValueViewModel RealValVm => GetRelevantViewModel()?.Gain.RealValueViewModel.Value;

        public ISelectableRealValue CurrentGain => GetRelevantViewModel()?.Gain;

        public ValueDisplayStringViewModel CurrentGainLabel => GetRelevantViewModel()?.GainLabel;
    }
}
