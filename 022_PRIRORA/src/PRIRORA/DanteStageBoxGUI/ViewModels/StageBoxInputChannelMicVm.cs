/*
 * Groups the microphone-level part of an input channel: a gain value component, a gain label, a
 * limiter engage switch and activity LED, a phantom power switch and an audition press-and-hold
 * control. Every member except Gain and Audition maps to an analogue input parameter id. Gain is a
 * nested assignable component instead.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Mic.")]
    public class StageBoxInputChannelMicVm : ViewModel
    {
        private MicGainValueViewModel m_gain;
        private LabelDisplayViewModel m_gainLabel;
        private LedSwitchAssignerControlViewModel m_limiterIn;
        private LedAssignerControlViewModel m_limiterActive;
        private LedSwitchAssignerControlViewModel m_phantomPower;
        private PressHoldViewModel m_audition;

        /// <summary>
        /// Every member, Audition included, is created here, so none is null after construction.
        /// </summary>
        public StageBoxInputChannelMicVm()
        {
            Audition = new PressHoldViewModel();
            PhantomPower = new LedSwitchAssignerControlViewModel();
            LimiterIn = new LedSwitchAssignerControlViewModel();
            LimiterActive = new LedAssignerControlViewModel();
            GainLabel = new LabelDisplayViewModel();
            Gain = new MicGainValueViewModel();
        }

        [AssignableComponent("Gain")]
        public MicGainValueViewModel Gain
        {
            get { return m_gain; }
            private set { m_gain = value; }
        }
        [AnalogueInputControl("GainLabel", AnalogueInputParameterId.MicGainLabel)]
        public LabelDisplayViewModel GainLabel
        {
            get { return m_gainLabel; }
            private set { m_gainLabel = value; }
        }

        [AnalogueInputControl("LimiterIn", AnalogueInputParameterId.LimiterIn)]
        public LedSwitchAssignerControlViewModel LimiterIn
        {
            get { return m_limiterIn; }
            private set { m_limiterIn = value; }
        }

        /// <summary>
        /// LimiterActive uses the plain LED view model, unlike LimiterIn, which uses the LED switch
        /// view model.
        /// </summary>
        [AnalogueInputControl("LimiterActive", AnalogueInputParameterId.LimiterActive)]
        public LedAssignerControlViewModel LimiterActive
        {
            get { return m_limiterActive; }
            private set { m_limiterActive = value; }
        }
        [AnalogueInputControl("PhantomPower", AnalogueInputParameterId.PhantomPower)]
        public LedSwitchAssignerControlViewModel PhantomPower
        {
            get { return m_phantomPower; }
            private set { m_phantomPower = value; }
        }
        /// <summary>
        /// Audition carries no control or component attribute, unlike every other property here, so
        /// it is not one of the members tagged for the assigner.
        /// </summary>
        public PressHoldViewModel Audition
        {
            get { return m_audition; }
            private set { m_audition = value; }
        }
    }
}
