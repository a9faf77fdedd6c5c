namespace PRIRORA.SB_16_12.ViewModels
{
using UIFramework;
using UIFramework.Assigner;
using UIFramework.Assigner.Annotations;
using TempestDante.IODevice.ViewModels;
using TempestDante.IODevice.ViewModels.Interfaces;
using global::SB_16_12.ViewModels;

    /// <summary>
    /// The output channel has no ownership, pad or gain children, only name, label, meter, clip
    /// flag and mute.
    /// </summary>
    [ScopeNamePrefix("AnalogueOutput.")]
    public class AnalogueOutputChannelViewModel : ContainerViewModel, 
        IOutputChannelVm
    {
        public AnalogueOutputChannelViewModel()
        {
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel());
        }

        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        /// <summary>
        /// Output properties are annotated with MenuItemInfo rather than PathToken, unlike the
        /// input channel.
        /// </summary>
        [MenuItemInfo("Name", AnalogueOutputParameterId.Name)]
        public LabelDisplayViewModel Name { get; private set; }

        [MenuItemInfo("Label", AnalogueOutputParameterId.Label)]
        public ValueDisplayStringViewModel Label { get; private set; }

        [MenuItemInfo("ResetLabel", AnalogueOutputParameterId.ResetLabel)]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [MenuItemInfo("SignalLevel", AnalogueOutputParameterId.Level)]
        public MeterViewModel SignalLevel { get; private set; }

        [MenuItemInfo("SignalLevelClipFlag", AnalogueOutputParameterId.LevelClipFlag)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        [MenuItemInfo("Mute", AnalogueOutputParameterId.Mute)]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }
    }
}
