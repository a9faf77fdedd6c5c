using MixedFormatStageBox;
using MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    /// <summary>
    /// Represents an analogue input channel for accessing options.
    /// </summary>
    [ScopeNamePrefix("AnalogueInput.")]
    public class AnalogueInputChannelWithoutMicViewModel : ContainerViewModel, IOwnable, IInputChannelVm, IChannelVm, IHasMute, IHasSignalLevel, IHasLineGain, IHasGain
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogueInputChannelWithoutMicViewModel"/> class.
        /// </summary>
        public AnalogueInputChannelWithoutMicViewModel()
        {
            // This variant has no pad, mic/line selector or mic gain child, so no mode handler is
            // needed and the gain members below are fixed.
            AddChildren(
                Name = new LabelDisplayViewModel(),
                Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
                (Ownership = new AnalogueInputChannelWithoutMicOwnershipViewModel()) as ContainerViewModel,
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// Gets or sets the 0-based index of the channel on the device.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="LabelDisplayViewModel"/> which displays the channels name.
        /// </summary>
        [AssignableAnalogueInputControl("Name", AnalogueInputParameterId.Name1)]
        public LabelDisplayViewModel Name { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="ValueDisplayStringViewModel"/> representing the reset label.
        /// </summary>
        [AssignableAnalogueInputControl("Label", AnalogueInputParameterId.Name2)]
        public ValueDisplayStringViewModel Label { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="LedSwitchAssignerControlViewModel"/> representing the reset icon.
        /// </summary>
        [AssignableAnalogueInputControl("ResetLabel", AnalogueInputParameterId.ResetLabel)]
        public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="AnalogueInputChannelWithoutMicOwnershipViewModel"/>.
        /// </summary>
        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        /// <summary>
        /// Gets or sets the mute control.
        /// </summary>
        /// <value>
        /// The mute control.
        /// </value>
        [AssignableAnalogueInputControl("Mute", AnalogueInputParameterId.Ownership)]
        public LedSwitchAssignerControlViewModel Mute { get; private set; }

        /// <summary>
        /// Gets or sets the signal level indicator.
        /// </summary>
        /// <value>
        /// The signal level.
        /// </value>
        [AssignableAnalogueInputControl("SignalLevel", AnalogueInputParameterId.MeterSlot)]
        public MeterViewModel SignalLevel { get; private set; }

        /// <summary>
        /// Gets or sets the signal level clip flag.
        /// </summary>
        /// <value>
        /// The signal level clip flag.
        /// </value>
        [AssignableAnalogueInputControl("SignalLevelClipFlag", AnalogueInputParameterId.SignalOverload)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }

        /// <summary>
        /// Gets or sets the uncompensated signal clip flag.
        /// </summary>
        /// <value>
        /// The uncompensated signal clip flag.
        /// </value>
        [AssignableAnalogueInputControl("SignalClipFlag", AnalogueInputParameterId.UncompensatedClipFlag)]
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }

        /// <summary>
        /// This variant has no gain controls, so the members required by the gain interfaces always
        /// return null. Consumers must handle null rather than expect an empty model.
        /// </summary>
        public IChannelGainVm LineViewModel { get { return null; } }
        /// <summary>
        /// Always null, unlike the mic variant, where this depends on the mode.
        /// </summary>
        public RealValueViewModel RealValVm { get { return null; } }

        /// <summary>
        /// Always null, because this channel exposes no selectable gain.
        /// </summary>
        public ISelectableRealValue CurrentGain
        {
            get { return null; }
        }

        /// <summary>
        /// Always null, which matches CurrentGain so callers see no label without a gain.
        /// </summary>
        public ValueDisplayStringViewModel CurrentGainLabel
        {
            get { return null; }
        }
    }
}
