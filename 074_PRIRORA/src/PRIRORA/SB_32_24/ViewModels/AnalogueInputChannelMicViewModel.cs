/*
 * Groups the mic-input controls of an analogue input channel: a phantom power switch, a gain label
 * and a selectable gain value. The constructor creates all three, assigns them to the private-set
 * properties and registers them as children in one AddChildren call. The gain child receives the
 * clip-flag source given to the constructor. The gain label and phantom power carry analogue-input
 * parameter ids, while gain is marked only as an assignable component.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UtilsLib;
using SB_32_24.ViewModels;

namespace PRIRORA.SB_32_24.ViewModels
{
    /// <summary>
    ///     Properties that are specific to mic channels
    /// </summary>
    [ScopeNamePrefix("Mic.")]
    public class AnalogueInputChannelMicViewModel : ContainerViewModel, IChannelGainVm, IHasPhantomPower
    {
        private ISelectableRealValue gain; 
        private ValueDisplayStringViewModel gainLabel;
        private LedSwitchAssignerControlViewModel phantomPower;

        public AnalogueInputChannelMicViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // Null is rejected up front because the source is forwarded to the gain child.
            PriroraAssert.Assert(signalClipFlags != null);

            // Gain is cast to ViewModel because its interface type alone does not fit the array.
            AddChildren(new ViewModel[]
            {
                PhantomPower = new LedSwitchAssignerControlViewModel(),
                GainLabel = new ValueDisplayStringViewModel(),
                (Gain = new MicGainValueViewModel(signalClipFlags)) as ViewModel
            });
        }

        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get => gain; private set => gain = value; }
        [AnalogueInputControl("GainLabel", AnalogueInputParameterId.CompensatedMicInGainLabel)]
        public ValueDisplayStringViewModel GainLabel { get => gainLabel; private set => gainLabel = value; }
        [AnalogueInputControl("PhantomPower", AnalogueInputParameterId.PhantomPower)]
        public LedSwitchAssignerControlViewModel PhantomPower { get => phantomPower; private set => phantomPower = value; }
    }
}
