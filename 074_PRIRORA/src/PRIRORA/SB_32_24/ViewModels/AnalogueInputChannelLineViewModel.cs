/*
 * Groups the line-input gain controls of an analogue input channel into one container: a display
 * label and a selectable gain value. The constructor creates both, stores them in the private-set
 * properties and registers them together through AddChildren. The gain child receives the
 * clip-flag source given to the constructor.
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
    ///     Properties that are specific to line channels
    /// </summary>
    [ScopeNamePrefix("Line.")]
    public class AnalogueInputChannelLineViewModel : ContainerViewModel, IChannelGainVm
    {
        private ValueDisplayStringViewModel gainLabel;
        private ISelectableRealValue gain;

        public AnalogueInputChannelLineViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // The clip-flag source is needed because it is passed straight into the gain child, so
            // a null is caught here before any child is built.
            PriroraAssert.Assert(signalClipFlags != null);

            // Gain is typed as ISelectableRealValue, so it is cast back to ViewModel to fit in the
            // child array.
            AddChildren(new ViewModel[]
            {
                GainLabel = new ValueDisplayStringViewModel(),
                (Gain = new LineGainValueViewModel(signalClipFlags)) as ViewModel,
            });
        }

        [AnalogueInputControl("GainLabel", AnalogueInputParameterId.CompensatedLineInGainLabel)]
        public ValueDisplayStringViewModel GainLabel { get => gainLabel; private set => gainLabel = value; }
        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get => gain; private set => gain = value; }
    }
}
