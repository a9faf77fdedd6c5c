/*
 * Models one analogue input channel as a container of child view models for name, label,
 * ownership, pad, mode, mute, metering and clip flags, plus separate Mic and Line gain groups. The
 * channel passes itself to both gain groups as their clip-flag source. The mode selector decides
 * which group is active: ActiveChannel matches the selector's ValueName against the Mic and Line
 * mode names, and RealValVm, CurrentGain and CurrentGainLabel forward to that group's members. A
 * change to ValueName raises change notifications for those three properties, so bindings read
 * them again.
 */
namespace PRIRORA.SB_16_12.ViewModels
{
using System;
using System.ComponentModel;
using UIFramework;
using UIFramework.Assigner;
using UIFramework.Assigner.Annotations;
using UtilsLib;
using TempestDante.IODevice.ViewModels;
using NetworkTypes;
using TempestDante.IODevice.ViewModels.Interfaces;
using global::SB_16_12.ViewModels;

    [ScopeNamePrefix("AnalogueInput.")]
    public class AnalogueInputChannelViewModel : ContainerViewModel, 
        IOwnable, 
        INotifyPropertyChanged, 
        IInputChannelVm, IChannelVm,
        IHasCompensationSignalClipFlags
    {
        public AnalogueInputChannelViewModel()
        {
            // All children are created and registered in one call. Ownership, LineViewModel and
            // MicViewModel are typed as interfaces, so each new object is cast back to its
            // concrete type for the argument. The channel hands `this` to the Line and Mic groups
            // as their IHasCompensationSignalClipFlags, so it must keep implementing that
            // interface.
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
                (MicViewModel = new AnalogueInputChannelMicViewModel(this)) as AnalogueInputChannelMicViewModel);

            // The subscription comes after AddChildren, when MicLineSelect has already been
            // assigned. The handler keeps the derived gain properties in step with the selected
            // mode.
            MicLineSelect.PropertyChanged += MicLineSelectPropertyChanged;
        }

        void MicLineSelectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a ValueName change can switch the active gain group, so other property changes
            // on the selector are ignored.
            if (e.PropertyName.Equals("ValueName"))
            {
                OnPropertyChanged("RealValVm");
                OnPropertyChanged("CurrentGain");
                OnPropertyChanged("CurrentGainLabel");
            }
        }

        /// <summary>
        /// Marked as the scope index specifier. It stays 0 until it is set from outside.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [AnalogueInputControl("Name", AnalogueInputParameterId.NameAttribute)]
        public LabelDisplayViewModel Name { get; private set; }

        [AnalogueInputControl("Label", AnalogueInputParameterId.LocalNameAttribute)]
        public ValueDisplayStringViewModel Label { get; private set; }

        [AnalogueInputControl("ResetLabel", AnalogueInputParameterId.LocalNameReset)]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        [AnalogueInputControl("Attention", AnalogueInputParameterId.MuteAttribute)]
        public LedSwitchAssignerControlViewModel Attention { get; private set; }

        [AnalogueInputControl("Pad", AnalogueInputParameterId.InvertPhase)]
        public LedSwitchAssignerControlViewModel PadEnable { get; private set; }

        [AnalogueInputControl("Mode", AnalogueInputParameterId.Src)]
        public EnumValueNameAssignerControlViewModel MicLineSelect { get; private set; }

        [AnalogueInputControl("Mute", AnalogueInputParameterId.LockGainControlFontAttribute)]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [AnalogueInputControl("SignalLevel", AnalogueInputParameterId.ProtocolMeterSlotId)]
        public MeterViewModel SignalLevel { get; private set; }

        [AnalogueInputControl("SignalLevelClipFlag", AnalogueInputParameterId.OverloadFlagAttribute)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        [AnalogueInputControl("UncompensatedSignalClipFlag", AnalogueInputParameterId.IsMicOpen)]
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }

        [AnalogueInputControl("CompensatedSignalClipFlag", AnalogueInputParameterId.IsCut)]
        public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag { get; private set; }

        [AssignableComponent("Mic")]
        public IChannelGainVm MicViewModel { get; private set; }

        [AssignableComponent("Line")]
        public IChannelGainVm LineViewModel { get; private set; }

        /// <summary>
        /// Picks a gain group by comparing the selector's ValueName with the enum member names. For
        /// example, "Line" gives LineViewModel. Any value other than "Mic" or "Line" gives null,
        /// and each property below then returns null.
        /// </summary>
        IChannelGainVm ActiveChannel()
        {
            if (MicLineSelect.ValueName.Equals(AnalogueInputMode.Mic.ToString()))
            {
                return MicViewModel;
            }
            else if (MicLineSelect.ValueName.Equals(AnalogueInputMode.Line.ToString()))
            {
                return LineViewModel;
            }

            return null;
        }

        /// <summary>
        /// Returns the active group's gain value, read through Gain.RealValueViewModel.Value. It is
        /// null when the mode matches neither group.
        /// </summary>
        public RealValueViewModel RealValVm
        {
            get
            {
                IChannelGainVm activeChannel = ActiveChannel();
                if (activeChannel != null)
                {
                    return activeChannel.Gain.RealValueViewModel.Value;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the active group's selectable gain control itself, or null when the mode matches
        /// neither Mic nor Line.
        /// </summary>
        public ISelectableRealValue CurrentGain
        {
            get
            {
                IChannelGainVm activeChannel = ActiveChannel();
                if (activeChannel != null)
                {
                    return activeChannel.Gain;
                }

                return null;
            }
        }

        /// <summary>
        /// Exposes, through one property, whichever gain label belongs to the current mode. It is
        /// null for an unmatched mode.
        /// </summary>
        public ValueDisplayStringViewModel CurrentGainLabel
        {
            get
            {
                IChannelGainVm activeChannel = ActiveChannel();
                if (activeChannel != null)
                {
                    return activeChannel.GainLabel;
                }

                return null;
            }
        }
    }
}
