/*
 * Represents one general-purpose output with no ownership component: one LED switch for its state,
 * a fixed label and an index number. It has the same shape as GpioOutputViewModel but tags its
 * control with the ownership-free attribute and parameter id type.
 */
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	[ScopeNamePrefix("Output.")]
	public class GpioOutputWithoutOwnershipViewModel : ContainerViewModel, IGpoVm, IHasLabel
	{
		private readonly string _label;

		private int _gpoNumber;

		private LedSwitchAssignerControlViewModel _gpOutput;

		#region Ctor
		public GpioOutputWithoutOwnershipViewModel(string label)
		{
			_label = label;

			this.AddChildren(new ViewModel[]
			{
				GpOutput = new LedSwitchAssignerControlViewModel()
			});
		}
		#endregion

		public string Label
        {
			get
			{
				return this._label;
			}
		}

		#region Number
		[ScopeIndexSpecifierProperty]
		public int GpoNumber
        {
			get
			{
				return this._gpoNumber;
			}
			set
			{
				this._gpoNumber = value;
			}
		}
		#endregion

		#region GpOutput

		/// <summary>
		/// Tagged with the name "State" and GpioOutputWithoutOwnershipParameterId.Value.
		/// </summary>
		[AssignableGpioOutputWithoutOwnershipControl("State", GpioOutputWithoutOwnershipParameterId.Value)]
		public LedSwitchAssignerControlViewModel GpOutput
        {
			get
			{
				return this._gpOutput;
			}
			private set
			{
				this._gpOutput = value;
			}
		}

		#endregion
	}
}
