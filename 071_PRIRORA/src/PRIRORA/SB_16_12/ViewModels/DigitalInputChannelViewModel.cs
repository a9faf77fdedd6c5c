/*
 * Models one digital input channel for the UI with seven child view models: name, label, label
 * reset, ownership, mute, signal meter and clip flag. The constructor builds and registers all
 * seven at once, and private setters leave it the only place they are assigned. Each control is
 * tied to a DigitalInputParameterId through a DigitalInputControl attribute, except Ownership,
 * which is an AssignableComponent whose own children carry their parameter ids. The class carries
 * the "DigitalInput." scope prefix and marks ChannelNumber as its scope index.
 */
using SB_16_12.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    [ScopeNamePrefix("DigitalInput.")]
    public class DigitalInputChannelViewModel : ContainerViewModel, IInputChannelVm, IChannelVm
    {
        private int channelNumber;

        private LabelDisplayViewModel name;
        private ValueDisplayStringViewModel label;
        private LedSwitchAssignerControlViewModel resetLabel;

        /// <summary>
        /// Declared as the IOwnership interface; the constructor always fills it with a
        /// DigitalInputChannelOwnershipViewModel.
        /// </summary>
        private IOwnership ownership;
        private LedSwitchAssignerControlViewModel mute;

        private MeterViewModel signalLevel;
        private LedSwitchAssignerControlViewModel signalLevelClipFlag;

        public DigitalInputChannelViewModel()
        {
            // The Ownership assignment yields an IOwnership, so it is cast back with as to the
            // concrete type; the object was just created as that type, so the cast does not yield
            // null.
            base.AddChildren(this.Name = new LabelDisplayViewModel()
                           , this.Label = new ValueDisplayStringViewModel()
                           , this.ResetLabel = new LedSwitchAssignerControlViewModel()
                           , (this.Ownership = new DigitalInputChannelOwnershipViewModel()) as DigitalInputChannelOwnershipViewModel
                           , this.Mute = new LedSwitchAssignerControlViewModel()
                           , this.SignalLevel = new MeterViewModel()
                           , this.SignalLevelClipFlag = new LedSwitchAssignerControlViewModel());

        }

        /// <summary>
        /// Assigned by DigitalChannelsViewModel's object initializer after the constructor has run,
        /// so it is 0 while the children are created; its setter raises no change notification.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber
        {
            get
            {
                return this.channelNumber;
            }
            set
            {
                this.channelNumber = value;
            }
        }

        [DigitalInputControl(nameof(Name), DigitalInputParameterId.NameAttribute)]
        public LabelDisplayViewModel Name
        {
            get
            {
                return this.name;
            }
            private set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Label is bound to LocalNameAttribute and ResetLabel to LocalNameReset, while Name above
        /// is bound to NameAttribute.
        /// </summary>
        [DigitalInputControl(nameof(Label), DigitalInputParameterId.LocalNameAttribute)]
        public ValueDisplayStringViewModel Label
        {
            get
            {
                return this.label;
            }
            private set
            {
                this.label = value;
            }
        }

        [DigitalInputControl(nameof(ResetLabel), DigitalInputParameterId.LocalNameReset)]
        public LedSwitchAssignerControlViewModel ResetLabel
        {
            get
            {
                return this.resetLabel;
            }
            private set
            {
                this.resetLabel = value;
            }
        }

        [AssignableComponent(nameof(Ownership))]
        public IOwnership Ownership
        {
            get
            {
                return this.ownership;
            }
            private set
            {
                this.ownership = value;
            }
        }

        [DigitalInputControl(nameof(Mute), DigitalInputParameterId.MuteAttribute)]
        public LedSwitchAssignerControlViewModel Mute
        {
            get
            {
                return this.mute;
            }
            private set
            {
                this.mute = value;
            }
        }

        /// <summary>
        /// The meter is bound to ProtocolMeterSlotId rather than to a level value.
        /// </summary>
        [DigitalInputControl(nameof(SignalLevel), DigitalInputParameterId.ProtocolMeterSlotId)]
        public MeterViewModel SignalLevel
        {
            get
            {
                return this.signalLevel;
            }
            private set
            {
                this.signalLevel = value;
            }
        }

        [DigitalInputControl(nameof(SignalLevelClipFlag), DigitalInputParameterId.OverloadFlagAttribute)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag
        {
            get
            {
                return this.signalLevelClipFlag;
            }
            private set
            {
                this.signalLevelClipFlag = value;
            }
        }
    }
}
