/*
 * Groups the child view models of one stage-box analogue output channel under the "Output."
 * prefix, indexed by ChannelNumber. The constructor builds every child, so no property is null
 * once an instance exists, and the private setters keep them fixed afterwards. Most children are
 * tied to an output parameter id through SymbolTree attributes, while the gain control and its
 * label are registered as assignable controls by name only.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DanteStageBox;
using PRIRORA.NetworkTypes;
using DanteStageBoxGUI.ViewModels;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Output.")]
    public class StageBoxOutputChannelVm : UIFramework.ViewModel
    {
        private int channelNumber;
        private LabelDisplayViewModel name;
        private RealAssignerControlViewModel gain;
        private LabelDisplayViewModel gainLabel;
        private MeterViewModel signalLevel;

        public StageBoxOutputChannelVm()
        {
            Name = new LabelDisplayViewModel();
            Gain = new RealAssignerControlViewModel();
            GainLabel = new LabelDisplayViewModel();
            SignalLevel = new MeterViewModel();
            SignalClipFlag = new LedSwitchAssignerControlViewModel();
            Attention = new LedSwitchAssignerControlViewModel();
            Mute = new LedSwitchAssignerControlViewModel();
            LockOut = new LedSwitchAssignerControlViewModel();
        }

        /// <summary>
        /// Unlike the input channel's public setter, this one is internal, so only code in the same
        /// assembly can assign the channel index.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber
        {
            get { return channelNumber; }
            internal set { channelNumber = value; }
        }

        [SymbolTree("Name", AnalogueOutputParameterId.Name)]
        public LabelDisplayViewModel Name
        {
            get { return name; }
            private set { name = value; }
        }

        [AssignableControl("Gain")]
        public RealAssignerControlViewModel Gain
        {
            get { return gain; }
            private set { gain = value; }
        }

        [AssignableControl("GainLabel")]
        public LabelDisplayViewModel GainLabel
        {
            get { return gainLabel; }
            private set { gainLabel = value; }
        }

        [SymbolTree("SignalLevel", AnalogueOutputParameterId.SignalLevel)]
        public MeterViewModel SignalLevel
        {
            get { return signalLevel; }
            private set { signalLevel = value; }
        }

        /// <summary>
        /// These auto-properties have no explicit backing fields and are assigned in the
        /// constructor like the rest.
        /// </summary>
        [SymbolTree("SignalClipFlag", AnalogueOutputParameterId.SignalClipFlag)]
        public LedSwitchAssignerControlViewModel SignalClipFlag { get; private set; }

        [SymbolTree("Attention", AnalogueOutputParameterId.Attention)]
        public LedSwitchAssignerControlViewModel Attention { get; private set; }

        [SymbolTree("Mute", AnalogueOutputParameterId.Mute)]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        public LedSwitchAssignerControlViewModel LockOut { get; private set; }
    }
}
