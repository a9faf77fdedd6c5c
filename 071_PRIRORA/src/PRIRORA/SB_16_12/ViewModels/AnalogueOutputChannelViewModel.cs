/*
 * Models one analogue output channel as a container of name, label, label-reset, meter, clip flag
 * and mute child view models, all created and registered in the constructor. Each exposed control
 * carries an AnalogueOutputControl attribute that gives its key and output parameter id. The class
 * carries an "AnalogueOutput." scope prefix, and ChannelNumber is marked as the scope index
 * specifier.
 */
namespace PRIRORA.SB_16_12.ViewModels
{
using UIFramework;
using UIFramework.Assigner;
using UIFramework.Assigner.Annotations;
using TempestDante.IODevice.ViewModels;
using TempestDante.IODevice.ViewModels.Interfaces;
using global::SB_16_12.ViewModels;

    [ScopeNamePrefix("AnalogueOutput.")]
    public class AnalogueOutputChannelViewModel : ContainerViewModel, 
        IOutputChannelVm, IChannelVm
    {
        public AnalogueOutputChannelViewModel()
        {
            // Unlike the input channel, the output channel has no mode selector, gain group or
            // ownership child, so its children are fixed at these six.
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                Mute = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// Stays 0 until it is set from outside.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        /// <summary>
        /// Output properties are annotated with AnalogueOutputControl rather than AnalogueInputControl, unlike the
        /// input channel.
        /// </summary>
        [AnalogueOutputControl("Name", AnalogueOutputParameterId.NameAttribute)]
        public LabelDisplayViewModel Name { get; private set; }

        [AnalogueOutputControl("Label", AnalogueOutputParameterId.LocalNameAttribute)]
        public ValueDisplayStringViewModel Label { get; private set; }

        [AnalogueOutputControl("ResetLabel", AnalogueOutputParameterId.LocalNameReset)]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        [AnalogueOutputControl("SignalLevel", AnalogueOutputParameterId.ProtocolMeterSlotId)]
        public MeterViewModel SignalLevel { get; private set; }

        [AnalogueOutputControl("SignalLevelClipFlag", AnalogueOutputParameterId.OverloadFlagAttribute)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        [AnalogueOutputControl("Mute", AnalogueOutputParameterId.MuteAttribute)]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }
    }
}
