/*
 * Describes one digital input channel as a container of seven child controls, all created in the
 * constructor. Each control is bound by its attribute to a digital input parameter id, and there
 * is also an ownership component. ChannelNumber is settable and stays 0 until set.
 * DigitalInputChannelPairViewModel reads it when it computes its analogue mapping, so it must be
 * set before such a pair is built.
 */
namespace PRIRORA.SB_32_24.ViewModels
{
    using global::SB_32_24.ViewModels;
    using TempestDante.IODevice.ViewModels;
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;

    [ScopeNamePrefix("DigitalInput.")]
    public class DigitalInputChannelViewModel : ContainerViewModel, IInputChannelVm, IChannelVm
    {
        public DigitalInputChannelViewModel()
        {
            // Assigning to Ownership yields an IOwnership, so the as cast passes AddChildren the
            // concrete ownership view model. Every property here is non-null once the constructor
            // returns.
            AddChildren(Name = new LabelDisplayViewModel(),
                        Label = new ValueDisplayStringViewModel(),
                        ResetLabel = new LedSwitchAssignerControlViewModel(),
                        (Ownership = new DigitalInputChannelOwnershipViewModel()) as DigitalInputChannelOwnershipViewModel,
                        Mute = new LedSwitchAssignerControlViewModel(),
                        SignalLevel = new MeterViewModel(),
                        SignalLevelClipFlag = new LedSwitchAssignerControlViewModel());
        }

        //-------------------------------------------------------------------//
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        [DigitalInputControl(nameof(Name), DigitalInputParameterId.Name)]
        public LabelDisplayViewModel Name { get; private set; }

        [DigitalInputControl(nameof(Label), DigitalInputParameterId.Label)]
        public ValueDisplayStringViewModel Label { get; private set; }

        [DigitalInputControl(nameof(ResetLabel), DigitalInputParameterId.ResetLabel)]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AssignableComponent(nameof(Ownership))]
        public IOwnership Ownership { get; private set; }

        /// <summary>
        /// Mute is bound to the Switch parameter, not to a parameter named after mute.
        /// </summary>
        [DigitalInputControl(nameof(Mute), DigitalInputParameterId.Switch)]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        [DigitalInputControl(nameof(SignalLevel), DigitalInputParameterId.MeterSlot)]
        public MeterViewModel SignalLevel { get; private set; }

        [DigitalInputControl(nameof(SignalLevelClipFlag), DigitalInputParameterId.OverloadFlag)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }
    }
}
