/*
 * Gathers the ownership controls of a compensated analogue input: the owner's name, the local
 * ownership state as an enum, and an LED switch for that state. The constructor creates all three
 * and registers them as children.
 */
using System.ComponentModel;
using SB_32_24.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
	public sealed class CompensatedAnalogueInputChannelOwnershipViewModel : ContainerViewModel, IOwnership, INotifyPropertyChanged
	{
		private LabelDisplayViewModel _ownerName;
		private EnumAssignerControlViewModel<OwnershipState> _localOwnership;
		private LedSwitchAssignerControlViewModel _localOwnershipSwitch;

		public CompensatedAnalogueInputChannelOwnershipViewModel()
		{
			AddChildren(
				OwnerName = new LabelDisplayViewModel(),
				LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
				LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel()
			);
		}

		[CompensatedAnalogueInputControl("OwnerName", CompensatedAnalogueInputParameterId.OwnerName)]
		public LabelDisplayViewModel OwnerName
		{
			get => _ownerName;
			private set => _ownerName = value;
		}

		/// <summary>
		/// Both this control and LocalOwnershipSwitch map to OwnershipState, so the enum view and
		/// the switch view act on a single device parameter.
		/// </summary>
		[CompensatedAnalogueInputControl("LocalOwnership", CompensatedAnalogueInputParameterId.OwnershipState)]
		public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
		{
			get => _localOwnership;
			private set => _localOwnership = value;
		}

		/// <summary>
		/// Uses AssignableControl with a ".Switch" suffix, unlike the other two controls, so this
		/// one is declared separately from LocalOwnership even though both share a parameter id.
		/// </summary>
		[AssignableControl("LocalOwnershipSwitch", CompensatedAnalogueInputParameterId.OwnershipState, ".Switch")]
		public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
		{
			get => _localOwnershipSwitch;
			private set => _localOwnershipSwitch = value;
		}
	}
}
