/*
 * Holds the mic-level controls for one compensated input channel under the "Mic." scope prefix:
 * phantom power and limiter-in switches, a limiter-active LED, a gain label and a gain value. The
 * constructor creates all five controls, hands the channel's signal-clip flags to the gain value
 * and adds them as children. Every control except Gain binds by attribute to its own
 * CompensatedAudioInputChannelParameterId. Gain is marked as an assignable component instead.
 */
using DanteStageBoxGUI.ViewModels;
using
                                        PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using
                                        PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [
                                    ScopeNamePrefix("Mic.")]
    public class CompensatedInputChannelMicVm : ContainerViewModel, IChannelGainVm, IHasPhantomPower, IHasLimiter
    {
        public CompensatedInputChannelMicVm(IHasCompensationSignalClipFlags signalClipFlags)
        {
            AddChildren(PhantomPower = new LedSwitchAssignerControlViewModel(),
                LimiterIn = new LedSwitchAssignerControlViewModel(),
                LimiterActive = new LedAssignerControlViewModel(),
                GainLabel = new ValueDisplayStringViewModel(),
                (Gain = new CompensatedMicGainValueViewModel(signalClipFlags)) as
                                                        CompensatedMicGainValueViewModel);
        }

        /// <summary>
        /// Typed as ISelectableRealValue, and only the constructor sets the concrete
        /// CompensatedMicGainValueViewModel.
        /// </summary>
        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("GainLabel", PRIRORA.DanteStageBox.
                                        CompensatedAudioInputChannelParameterId.MicGain)]
        public ValueDisplayStringViewModel GainLabel { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("LimiterIn", PRIRORA.DanteStageBox.
                                        CompensatedAudioInputChannelParameterId.LimiterIn)]
        public LedSwitchAssignerControlViewModel LimiterIn { get; private set; }

        /// <summary>
        /// LimiterIn uses a switch control, while LimiterActive has only an LED.
        /// </summary>
        [AssignableCompensatedAudioInputChannelControl("LimiterActive", PRIRORA.DanteStageBox.
                                        CompensatedAudioInputChannelParameterId.LimiterActive)]
        public LedAssignerControlViewModel LimiterActive { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("PhantomPower", PRIRORA.DanteStageBox.
                                        CompensatedAudioInputChannelParameterId.PhantomPower)]
        public LedSwitchAssignerControlViewModel PhantomPower { get; private set; }
    }
}
