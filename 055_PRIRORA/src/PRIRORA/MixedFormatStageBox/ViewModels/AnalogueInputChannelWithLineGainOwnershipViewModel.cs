/*
 * Holds the ownership controls of a line-gain analogue input: the owner's name, the local
 * ownership state as an enum, and an LED switch for that same state. All three are created once in
 * the constructor and added as children, and the properties cannot be reassigned from outside.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	public sealed class AnalogueInputChannelWithLineGainOwnershipViewModel : ContainerViewModel, IOwnership
	{
		public AnalogueInputChannelWithLineGainOwnershipViewModel()
		{
			AddChildren(OwnerName = new LabelDisplayViewModel(),
				LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
				LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
		}

		[AssignableAnalogueInputWithLineGainControl(nameof(OwnerName), AnalogueInputWithLineGainParameterId.OwnerName)]
		public LabelDisplayViewModel OwnerName { get; private set; }
		[AssignableAnalogueInputWithLineGainControl(nameof(LocalOwnership), AnalogueInputWithLineGainParameterId.LocalOwnershipState)]
		public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }
		/// <summary>
		/// Binds to the same LocalOwnershipState parameter as LocalOwnership. The ".Switch" suffix
		/// and the plain AssignableControl attribute distinguish this binding from the enum one.
		/// </summary>
		[AssignableControl(nameof(LocalOwnershipSwitch),
			AnalogueInputWithLineGainParameterId.LocalOwnershipState,
			".Switch")]
		public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
	}
}
