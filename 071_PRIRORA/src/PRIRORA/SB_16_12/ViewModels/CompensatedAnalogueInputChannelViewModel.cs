/*
 * Models one compensated analogue input channel: identity and label controls, an ownership
 * section, pad, mode and mute controls, a level meter, clip flags, and separate mic and line gain
 * sections. The mode control decides which gain section is current; CurrentVm picks it from the
 * mode's value name, and RealValVm, CurrentGain and CurrentGainLabel read through it. Because
 * those three are computed, the channel listens to the mode control and re-raises their change
 * notifications whenever its ValueName changes. The channel also passes itself to both gain
 * sections as their source of clip flags.
 */
using System.ComponentModel;
using SB_16_12.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    [ScopeNamePrefix("Input.")]
    public class CompensatedAnalogueInputChannelViewModel : ContainerViewModel, IOwnable, IInputChannelVm, IChannelVm, IHasCompensationSignalClipFlags
    {
        #region Fields

        int _channelNumber;
        LabelDisplayViewModel _name;
        ValueDisplayStringViewModel _label;
        LedSwitchAssignerControlViewModel _resetLabel;
        IOwnership _ownership;
        LedSwitchAssignerControlViewModel _attention;
        LedSwitchAssignerControlViewModel _padEnable;
        EnumValueNameAssignerControlViewModel _micLineSelect;
        IChannelGainVm _mic;
        IChannelGainVm _line;
        LedSwitchAssignerControlViewModel _mute;
        MeterViewModel _signalLevel;
        LedSwitchAssignerControlViewModel _signalLevelClipFlag;
        LedSwitchAssignerControlViewModel _compensatedSignalClipFlag;

        #endregion //Fields

        #region Constructors

        public CompensatedAnalogueInputChannelViewModel()
        {
            // Arguments are evaluated left to right, so by the time the line and mic sections
            // receive this, both clip-flag properties are already assigned. Moving those two
            // sections earlier in the list would hand them a channel whose flag fields are still
            // null.
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                Attention = new LedSwitchAssignerControlViewModel(),
                (Ownership = new CompensatedAnalogueInputChannelOwnershipViewModel()) as CompensatedAnalogueInputChannelOwnershipViewModel,
                PadEnable = new LedSwitchAssignerControlViewModel(),
                MicLineSelect = new GenericEnumValueNameAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                CompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                (LineViewModel = new CompensatedAnalogueInputChannelLineViewModel(this)) as CompensatedAnalogueInputChannelLineViewModel,
                (MicViewModel = new CompensatedAnalogueInputChannelMicViewModel(this)) as CompensatedAnalogueInputChannelMicViewModel);

            // MicLineSelect is assigned inside the AddChildren call above, so the subscription has
            // to come after it.
            MicLineSelect.PropertyChanged += OnMicLineSelectPropertyChanged;
        }

        void OnMicLineSelectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a ValueName change can alter which gain section CurrentVm picks, so only that
            // property triggers the three notifications; changes to any other property of the mode
            // control are ignored.
            if (e.PropertyName.Equals("ValueName"))
            {
                OnPropertyChanged(nameof(RealValVm));
                OnPropertyChanged(nameof(CurrentGain));
                OnPropertyChanged(nameof(CurrentGainLabel));
            }
        }
        #endregion //Constructors

        #region ChannelViewModel Properties

        /// <summary>
        /// Unlike the other members, ChannelNumber has a public setter and is plain field-backed;
        /// it is marked as the index specifier for scoping.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }

        [CompensatedAnalogueInputControl(nameof(Name), CompensatedAnalogueInputParameterId.NameAttribute)]
        public LabelDisplayViewModel Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        [CompensatedAnalogueInputControl(nameof(Label), CompensatedAnalogueInputParameterId.LocalNameAttribute)]
        public ValueDisplayStringViewModel Label
        {
            get { return _label; }
            private set { _label = value; }
        }

        [CompensatedAnalogueInputControl(nameof(ResetLabel), CompensatedAnalogueInputParameterId.LocalNameReset)]
        public LedSwitchAssignerControlViewModel ResetLabel
        {
            get { return _resetLabel; }
            private set { _resetLabel = value; }
        }
        #endregion //ChannelViewModel Properties

        #region Components

        [AssignableComponent(nameof(Ownership))]
        public IOwnership Ownership
        {
            get { return _ownership; }
            private set { _ownership = value; }
        }

        [CompensatedAnalogueInputControl(nameof(Attention), CompensatedAnalogueInputParameterId.MuteAttribute)]
        public LedSwitchAssignerControlViewModel Attention
        {
            get { return _attention; }
            private set { _attention = value; }
        }

        /// <summary>
        /// The control names here are "Pad" and, below, "Mode", not the property names, so renaming
        /// PadEnable or MicLineSelect does not change them.
        /// </summary>
        [CompensatedAnalogueInputControl("Pad", CompensatedAnalogueInputParameterId.InvertPhase)]
        public LedSwitchAssignerControlViewModel PadEnable
        {
            get { return _padEnable; }
            private set { _padEnable = value; }
        }

        [CompensatedAnalogueInputControl("Mode", CompensatedAnalogueInputParameterId.Src)]
        public EnumValueNameAssignerControlViewModel MicLineSelect
        {
            get { return _micLineSelect; }
            private set { _micLineSelect = value; }
        }

        [CompensatedAnalogueInputControl(nameof(Mute), CompensatedAnalogueInputParameterId.LockGainControlFontAttribute)]
        public LedSwitchAssignerControlViewModel Mute
        {
            get { return _mute; }
            private set { _mute = value; }
        }

        [CompensatedAnalogueInputControl(nameof(SignalLevel), CompensatedAnalogueInputParameterId.ProtocolMeterSlotId)]
        public MeterViewModel SignalLevel
        {
            get { return _signalLevel; }
            private set { _signalLevel = value; }
        }

        [CompensatedAnalogueInputControl(nameof(SignalLevelClipFlag), CompensatedAnalogueInputParameterId.OverloadFlagAttribute)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag
        {
            get { return _signalLevelClipFlag; }
            private set { _signalLevelClipFlag = value; }
        }

        /// <summary>
        /// This channel type exposes no uncompensated clip flag; the property always returns null,
        /// so callers must check for null.
        /// </summary>
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag => null;

        [CompensatedAnalogueInputControl(nameof(CompensatedSignalClipFlag), CompensatedAnalogueInputParameterId.IsCompensatedMicOpen)]
        public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag
        {
            get { return _compensatedSignalClipFlag; }
            private set { _compensatedSignalClipFlag = value; }
        }
        [AssignableComponent("Mic")]
        public IChannelGainVm MicViewModel
        {
            get { return _mic; }
            private set { _mic = value; }
        }

        [AssignableComponent("Line")]
        public IChannelGainVm LineViewModel
        {
            get { return _line; }
            private set { _line = value; }
        }

        /// <summary>
        /// Compares the mode's value name with the enum names of AnalogueInputMode.Mic and
        /// AnalogueInputMode.Line: "Mic" gives MicViewModel, "Line" gives LineViewModel, and any
        /// other name gives null.
        /// </summary>
        IChannelGainVm CurrentVm =>
            MicLineSelect.ValueName.Equals(AnalogueInputMode.Mic.ToString()) ? MicViewModel : MicLineSelect.ValueName.Equals(AnalogueInputMode.Line.ToString()) ? LineViewModel : null;

        /// <summary>
        /// The null-conditional short-circuits the whole chain, so when no section is current this
        /// returns null rather than throwing; CurrentGain and CurrentGainLabel below behave the
        /// same way.
        /// </summary>
        public RealValueViewModel RealValVm => CurrentVm?.Gain.RealValueViewModel.Value;

        public ISelectableRealValue CurrentGain => CurrentVm?.Gain;

        public ValueDisplayStringViewModel CurrentGainLabel => CurrentVm?.GainLabel;
        #endregion //Components

    }
}
