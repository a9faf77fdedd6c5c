/*
 * Holds the ownership controls of a mic analogue input: the owner's name, the local ownership
 * state as an enum, and an LED switch for that state. It mirrors the line-gain ownership model but
 * binds to mic parameter ids, and all three controls are created and registered once in the
 * constructor.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	public sealed class AnalogueInputChannelWithMicOwnershipViewModel : ContainerViewModel, IOwnership
	{
		public AnalogueInputChannelWithMicOwnershipViewModel()
		{
			AddChildren(OwnerName = new LabelDisplayViewModel(),
				LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
				LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
		}

		[AssignableAnalogueInputWithMicControl(nameof(OwnerName), AnalogueInputWithMicParameterId.OwnerName)]
		public LabelDisplayViewModel OwnerName { get; private set; }

		[AssignableAnalogueInputWithMicControl(nameof(LocalOwnership), AnalogueInputWithMicParameterId.LocalOwnershipState)]
		public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

		/// <summary>
		/// Shares the LocalOwnershipState parameter with LocalOwnership and is told apart by the
		/// ".Switch" suffix on a plain AssignableControl attribute.
		/// </summary>
		[AssignableControl(nameof(LocalOwnershipSwitch), AnalogueInputWithMicParameterId.LocalOwnershipState,
			".Switch")]
		public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
	}
}
