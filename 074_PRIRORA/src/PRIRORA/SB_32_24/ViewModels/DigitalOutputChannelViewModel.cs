/*
 * Describes one digital output channel as a container of six child controls created in the
 * constructor, each bound by its attribute to a digital output parameter id. It matches the input
 * channel but has no ownership component. ChannelNumber is a plain settable property that stays 0
 * until something sets it.
 */
namespace PRIRORA.SB_32_24.ViewModels
{
    using global::SB_32_24.ViewModels;
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;
    using TempestDante.IODevice.ViewModels;

    [ScopeNamePrefix("DigitalOutput.")]
    public class DigitalOutputChannelViewModel : ContainerViewModel, IOutputChannelVm, IChannelVm
    {
        public DigitalOutputChannelViewModel()
        {
            // Every control is created and registered as a child here, so none of these properties
            // is null after construction.
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel());
        }

        //-------------------------------------------------------------------//
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [DigitalOutputControl(nameof(Name), DigitalOutputParameterId.Name)]
        public LabelDisplayViewModel Name { get; private set; }

        [DigitalOutputControl(nameof(Label), DigitalOutputParameterId.Label)]
        public ValueDisplayStringViewModel Label { get; private set; }

        [DigitalOutputControl(nameof(ResetLabel), DigitalOutputParameterId.ResetLabel)]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        /// <summary>
        /// Mute drives the Switch parameter. SignalLevel and SignalLevelClipFlag below bind to the
        /// meter slot and overload flag parameters respectively.
        /// </summary>
        [DigitalOutputControl(nameof(Mute), DigitalOutputParameterId.Switch)]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [DigitalOutputControl(nameof(SignalLevel), DigitalOutputParameterId.MeterSlot)]
        public MeterViewModel SignalLevel { get; private set; }

        [DigitalOutputControl(nameof(SignalLevelClipFlag), DigitalOutputParameterId.OverloadFlag)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }
    }
}
