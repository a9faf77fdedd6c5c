/*
 * Holds the ownership controls for one general-purpose output: an owner-name label, a local
 * ownership state selector and a switch for that state. The constructor creates all three and
 * registers them together with AddChildren. The private setters keep the references fixed
 * afterwards. It matches the digital input ownership view model in shape, but tags its properties
 * with GpioOutputParameterId values.
 */
using PRIRORA.MixedFormatStageBox.ViewModels;
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using System;
using PRIRORA.TempestDante.IODevice.ViewModels;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	public sealed class GpioOutputOwnershipViewModel : ContainerViewModel, IOwnership
	{
		#region Variable Attribute
		private LabelDisplayViewModel _ownerName;

		private EnumAssignerControlViewModel<OwnershipState> _localOwnership;

		private LedSwitchAssignerControlViewModel _localOwnershipSwitch;

		#endregion

		#region Ctor
		public GpioOutputOwnershipViewModel()
		{
			this.AddChildren(new ViewModel[]
			{
				OwnerName = new LabelDisplayViewModel(),
				LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
				LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel()
			});
		}
		#endregion

		#region OwnerName
		[AssignableGpioOutputControl("OwnerName", GpioOutputParameterId.OwnerName)]
		public LabelDisplayViewModel OwnerName
        {
			get
			{
				return this._ownerName;
			}
			private  set
			{
				this._ownerName = value;
			}
		}
		#endregion
		#region LocalOwnership
		[AssignableGpioOutputControl("LocalOwnership", GpioOutputParameterId.LocalOwnershipState)]
		public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
        {
			get
			{
				return this._localOwnership;
			}
			private  set
			{
				this._localOwnership = value;
			}
		}
		#endregion
		#region LocalOwnershipSwitch
		/// <summary>
		/// Tagged with the same LocalOwnershipState id as LocalOwnership, so two controls share one
		/// parameter. It uses the general AssignableControl attribute with a ".Switch" suffix.
		/// </summary>
		[AssignableControl("LocalOwnershipSwitch", GpioOutputParameterId.LocalOwnershipState, ".Switch")]
		public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
        {
			get
			{
				return this._localOwnershipSwitch;
			}
			private  set
			{
				this._localOwnershipSwitch = value;
			}
		}
		#endregion
	}
}
