/*
 * Groups the line-level part of an input channel: a gain label display tied to the line gain label
 * parameter, and a LineGainValueViewModel marked as a nested assignable component rather than a
 * single control.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Line.")]
    public class StageBoxInputChannelLineVm : ViewModel
    {
        private LabelDisplayViewModel m_gainLabel;
        private LineGainValueViewModel m_gain;

        /// <summary>
        /// Both members are created here, so neither is null after construction.
        /// </summary>
        public StageBoxInputChannelLineVm()
        {
            GainLabel = new LabelDisplayViewModel();
            Gain = new LineGainValueViewModel();
        }

        [AnalogueInputControl("GainLabel", AnalogueInputParameterId.LineGainLabel)]
        public LabelDisplayViewModel GainLabel
        {
            get { return m_gainLabel; }
            private set { m_gainLabel = value; }
        }
        [AssignableComponent("Gain")]
        public LineGainValueViewModel Gain
        {
            get { return m_gain; }
            private set { m_gain = value; }
        }
    }
}
