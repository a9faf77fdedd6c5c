/*
 * Groups the line-level gain controls of an analogue input channel under the "Line." scope prefix:
 * a gain label display and a line gain value built from the channel's clip-flag source, both
 * registered as children in the constructor.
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

    [ScopeNamePrefix("Line.")]
    public class AnalogueInputChannelLineViewModel : ContainerViewModel, IChannelGainVm
    {
        public AnalogueInputChannelLineViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // The clip-flag source is required, because the line gain value view model is
            // constructed from it.
            PriroraAssert.Assert(signalClipFlags != null);

            AddChildren(
                GainLabel = new ValueDisplayStringViewModel(),
                (Gain = new LineGainValueViewModel(signalClipFlags)) as LineGainValueViewModel);
        }

        [AnalogueInputControl("GainLabel", AnalogueInputParameterId.LineGainLabel)]
        public ValueDisplayStringViewModel GainLabel { get; private set; }

        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get; private set; }
    }
}
