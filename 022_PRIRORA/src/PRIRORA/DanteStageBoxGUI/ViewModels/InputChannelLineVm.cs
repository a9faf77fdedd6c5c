/*
 * Defines the two gain stages of an input channel, one for line level and one for mic level, each
 * under its own scope name prefix. Both build a gain label and a gain value from the same
 * signal-clip flags source, and the mic stage adds audition, phantom power and limiter controls.
 * Each gain is exposed as ISelectableRealValue but built as its concrete type.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DanteStageBox;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Line.")]
    public class InputChannelLineVm : ContainerViewModel, IChannelGainVm
    {
        public InputChannelLineVm(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // The assignment expression has the interface type, so the as cast recovers the
            // concrete LineGainValueViewModel for AddChildren. The cast cannot yield null because
            // the object was just created as that type.
            AddChildren(GainLabel = new ValueDisplayStringViewModel(), (Gain = new LineGainValueViewModel(signalClipFlags)) as LineGainValueViewModel);
        }

        [AssignableAnalogueInputControl("GainLabel", AnalogueInputParameterId.LineGain)]
        public ValueDisplayStringViewModel GainLabel { get; private set; }
        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get; private set; }
    }

    [ScopeNamePrefix("Mic.")]
    public class InputChannelMicVm : ContainerViewModel, IChannelGainVm, IHasAudition, IHasPhantomPower, IHasLimiter
    {
        public InputChannelMicVm(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // The mic stage adds six children, including its own gain, built from the same
            // signalClipFlags as the line stage. The as cast on Gain works the same way as in the
            // line stage.
            AddChildren(Audition = new LedSwitchAssignerControlViewModel(),PhantomPower = new LedSwitchAssignerControlViewModel(), LimiterIn = new LedSwitchAssignerControlViewModel(),
                LimiterActive = new LedAssignerControlViewModel(), GainLabel = new ValueDisplayStringViewModel(), (Gain = new MicGainValueViewModel(signalClipFlags)) as MicGainValueViewModel);
        }

        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get; private set; }

        [AssignableAnalogueInputControl("GainLabel", AnalogueInputParameterId.MicGain)]
        public ValueDisplayStringViewModel GainLabel { get; private set; }

        
        [AssignableAnalogueInputControl("LimiterIn", AnalogueInputParameterId.LimiterIn)]
        public LedSwitchAssignerControlViewModel LimiterIn { get; private set; }

        [AssignableAnalogueInputControl("LimiterActive", AnalogueInputParameterId.LimiterActive)]
        public LedAssignerControlViewModel LimiterActive { get; private set; }

        [AssignableAnalogueInputControl("PhantomPower", AnalogueInputParameterId.PhantomPower)]
        public LedSwitchAssignerControlViewModel PhantomPower { get; private set; }

        /// <summary>
        /// Unlike the other mic controls, Audition uses AssignableControl with an extra
        /// ".Momentary" argument.
        /// </summary>
        [AssignableControl("Audition", AnalogueInputParameterId.Audition, ".Momentary")]
        public LedSwitchAssignerControlViewModel Audition { get; private set; }
    }
}
