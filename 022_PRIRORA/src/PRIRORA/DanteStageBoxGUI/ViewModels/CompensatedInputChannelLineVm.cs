/*
 * Holds the line-level gain controls for one compensated input channel, named under the "Line."
 * scope prefix. The constructor creates a text label bound to the LineGain parameter and a gain
 * value view model that receives the channel's signal-clip flags, then registers both as children.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.
                                        TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using
                                        PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [
                                    ScopeNamePrefix("Line.")]
    public class CompensatedInputChannelLineVm : ContainerViewModel, IChannelGainVm
    {
        public CompensatedInputChannelLineVm(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // The parenthesised assignment stores Gain as the interface, and the cast passes the
            // concrete type to AddChildren.
            AddChildren(
                GainLabel = new ValueDisplayStringViewModel(),
                (Gain = new CompensatedLineGainValueViewModel(signalClipFlags)) as
                                                        CompensatedLineGainValueViewModel);
        }

        [AssignableCompensatedAudioInputChannelControl("GainLabel", PRIRORA.DanteStageBox.
                                        CompensatedAudioInputChannelParameterId.LineGain)]
        public ValueDisplayStringViewModel GainLabel { get; private set; }

        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get; private set; }
    }
}
