/*
 * Pairs two existing input channel view models with a channel switch and works out which analogue
 * channel numbers the pair maps to when switched. SrcInput is the only child control it creates
 * and owns. First, Second and Switch are stored as references and are not added as children.
 */
namespace PRIRORA.SB_32_24.ViewModels
{
    using global::SB_32_24.ViewModels;
    using TempestDante.IODevice.ViewModels;
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;

    [ScopeNamePrefix("DigitalInputPair.")]
    public class DigitalInputChannelPairViewModel : ContainerViewModel, IInputChannelPairVm, IChannelPairVm
    {
        public DigitalInputChannelPairViewModel(IChannelVm first,
                                                IChannelVm second,
                                                IChannelSwitchVm channelSwitch,
                                                int analogueMapOffset = 0)
        {
            AddChildren(
                SrcInput = new LedSwitchAssignerControlViewModel());

            First = first;
            Second = second;
            Switch = channelSwitch;

            // This reads first.ChannelNumber once, so it must already be set; for example, an
            // offset of 8 and a channel number of 3 give 11 here and 12 below.
            SwitchMappedFirstAnalogueChannel = analogueMapOffset + first.ChannelNumber;
            // second.ChannelNumber is never read, so the second mapped channel is always one above
            // the first.
            SwitchMappedSecondAnalogueChannel = SwitchMappedFirstAnalogueChannel + 1;
        }

        //-------------------------------------------------------------------//
        public bool Enabled => true;

        //-------------------------------------------------------------------//
        [ScopeIndexSpecifierProperty]
        public int Index { get; set; }

        [ChannelSwitchInputControl("SrcInput", ChannelSwitchInputParameterId.Auto)]
        public LedSwitchAssignerControlViewModel SrcInput { get; private set; }

        public IChannelVm First { get; private set; }
        public IChannelVm Second { get; private set; }
        public IChannelSwitchVm Switch { get; private set; }

        public int SwitchMappedFirstAnalogueChannel { get; private set; }
        public int SwitchMappedSecondAnalogueChannel { get; private set; }
    }
}
