using MixedFormatStageBox;
using MixedFormatStageBox.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    /// <summary>
    /// Represents an analogue output channel for accessing options.
    /// </summary>
    [ScopeNamePrefix("AnalogueOutput.")]
    public class AnalogueOutputChannelViewModel : ContainerViewModel, IOutputChannelVm, IChannelVm, IHasSignalLevel, IHasMute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogueOutputChannelViewModel"/> class.
        /// </summary>
        public AnalogueOutputChannelViewModel()
        {
            // Outputs get no ownership, pad or gain children; only naming, level, clip and mute
            // are bound. Each child is assigned and registered in the same expression.
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel());
        }
       
        /// <summary>
        /// Gets or sets the 0-based index of the channel on the device.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        /// <summary>
        /// Gets the <see cref="LabelDisplayViewModel" /> representing the output channel name.
        /// </summary>
        [AssignableAnalogueOutputControl("Name", AnalogueOutputParameterId.Name1)]
        public LabelDisplayViewModel Name { get; private set; }

        /// <summary>
        /// Gets the <see cref="ValueDisplayStringViewModel" /> representing the output channel label.
        /// </summary>
        [AssignableAnalogueOutputControl("Label", AnalogueOutputParameterId.Name2)]
        public ValueDisplayStringViewModel Label { get; private set; }

        /// <summary>
        /// Gets the <see cref="LedSwitchAssignerControlViewModel" /> representing the output channel reset label.
        /// </summary>
        [AssignableAnalogueOutputControl("ResetLabel", AnalogueOutputParameterId.ResetLabel)]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        /// <summary>
        /// Gets the <see cref="MeterViewModel" /> representing the analogue output signal level.
        /// </summary>
        [AssignableAnalogueOutputControl("SignalLevel", AnalogueOutputParameterId.MeterSlot)]
        public MeterViewModel SignalLevel { get; private set; }

        /// <summary>
        /// Gets the <see cref="LedSwitchAssignerControlViewModel" /> representing the analogue output signal level clip flag.
        /// </summary>
        [AssignableAnalogueOutputControl("SignalLevelClipFlag", AnalogueOutputParameterId.SignalOverload)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        /// <summary>
        /// Gets the <see cref="LedSwitchAssignerControlViewModel" /> representing the analogue output channel mute.
        /// </summary>
        [AssignableAnalogueOutputControl("Mute", AnalogueOutputParameterId.Mute)]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

    }
}
