/*
 * Represents one analogue input channel that has line gain but no mic. It exposes its name, label,
 * mute, meter, clip flags, ownership and line-gain children for assignment under the
 * "AnalogueInput." scope prefix. The constructor creates every child once and registers it. The
 * gain accessors reach through the line child, so they depend on the constructor having set
 * LineViewModel.
 */
using System.ComponentModel;
using MixedFormatStageBox.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	[ScopeNamePrefix("AnalogueInput.")]
	public class AnalogueInputChannelWithLineGainViewModel : ContainerViewModel,
		IOwnable, INotifyPropertyChanged, IInputChannelVm, IChannelVm, IHasMute, IHasSignalLevel, IHasLineGain, IHasGain
	{
		/// <summary>
		/// Used as the scope index for this channel. AnalogueChannelsViewModel sets it from the
		/// channel's 1-based number.
		/// </summary>
		[ScopeIndexSpecifierProperty]
		public int ChannelNumber { get; set; }

		[AssignableAnalogueInputWithLineGainControl(nameof(Name), AnalogueInputWithLineGainParameterId.Name1)]
		public LabelDisplayViewModel Name { get; private set; }
		[AssignableAnalogueInputWithLineGainControl(nameof(Label), AnalogueInputWithLineGainParameterId.Name2)]
		public ValueDisplayStringViewModel Label { get; private set; }
		[AssignableAnalogueInputWithLineGainControl(nameof(ResetLabel), AnalogueInputWithLineGainParameterId.ResetLabel)]
		public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

		[AssignableComponent(nameof(Ownership))]
		public IOwnership Ownership { get; private set; }

		[AssignableAnalogueInputWithLineGainControl(nameof(Mute), AnalogueInputWithLineGainParameterId.Ownership)]
		public LedSwitchAssignerControlViewModel Mute { get; private set; }

		[AssignableAnalogueInputWithLineGainControl(nameof(SignalLevel), AnalogueInputWithLineGainParameterId.MeterSlot)]
		public MeterViewModel SignalLevel { get; private set; }
		[AssignableAnalogueInputWithLineGainControl(nameof(SignalLevelClipFlag), AnalogueInputWithLineGainParameterId.SignalOverload)]
		public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }
		/// <summary>
		/// Assigned under the name "SignalClipFlag" rather than the property name.
		/// </summary>
		[AssignableAnalogueInputWithLineGainControl("SignalClipFlag", AnalogueInputWithLineGainParameterId.UncompensatedSignalClipFlag)]
		public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }

		[AssignableComponent("Line")]
		public IChannelGainVm LineViewModel { get; private set; }

		/// <summary>
		/// Reads the value model of the line child's gain on every access. It has no cached copy.
		/// </summary>
		public RealValueViewModel RealValVm => LineViewModel.Gain.RealValueViewModel.Value;

		/// <summary>
		/// Both accessors forward to the line child, so they reflect whatever that child holds.
		/// </summary>
		public ISelectableRealValue CurrentGain => LineViewModel.Gain;
		public ValueDisplayStringViewModel CurrentGainLabel => LineViewModel.GainLabel;

		public AnalogueInputChannelWithLineGainViewModel()
        {
            AddChildren(Name = new LabelDisplayViewModel(),
	            Label = new ValueDisplayStringViewModel(),
                ResetLabel = new LedSwitchAssignerControlViewModel(),
				(Ownership = new AnalogueInputChannelWithLineGainOwnershipViewModel()) as ContainerViewModel,
                Mute = new LedSwitchAssignerControlViewModel(),
                SignalLevel = new MeterViewModel(),
                SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                (LineViewModel = new AnalogueInputChannelWithLineGainLineViewModel()) as AnalogueInputChannelWithLineGainLineViewModel,
                UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel());
        }
	}
}
