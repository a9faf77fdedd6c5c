/*
 * Groups the microphone gain controls of an analogue input channel under the "Mic." scope prefix:
 * a phantom power switch, a gain label display and a mic gain value built from the channel's
 * clip-flag source, all registered as children in the constructor.
 */
namespace PRIRORA.SB_16_12.ViewModels
{
    using UIFramework;
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;
    using TempestDante.IODevice.ViewModels;
    using TempestDante.IODevice.ViewModels.Interfaces;
    using UtilsLib;
    using global::SB_16_12.ViewModels;

    [ScopeNamePrefix("Mic.")]
    public class AnalogueInputChannelMicViewModel : ContainerViewModel, IChannelGainVm, IHasPhantomPower
    {
        public AnalogueInputChannelMicViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // The clip-flag source is required, because it is passed on to MicGainValueViewModel.
            PriroraAssert.Assert(signalClipFlags != null);

            AddChildren(
                PhantomPower = new LedSwitchAssignerControlViewModel(),
                GainLabel = new ValueDisplayStringViewModel(),
                (Gain = new MicGainValueViewModel(signalClipFlags)) as MicGainValueViewModel);
        }

        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get; private set; }

        [AnalogueInputControl("GainLabel", AnalogueInputParameterId.MicGainLabel)]
        public ValueDisplayStringViewModel GainLabel { get; private set; }

        [AnalogueInputControl("PhantomPower", AnalogueInputParameterId.Phase)]
        public LedSwitchAssignerControlViewModel PhantomPower { get; private set; }
    }
}
