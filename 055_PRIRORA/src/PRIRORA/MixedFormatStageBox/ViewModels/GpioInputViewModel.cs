/*
 * Represents one general-purpose input as a container with one LED switch for its state, plus a
 * fixed text label and an index number.
 */
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	[ScopeNamePrefix("Input.")]
	public class GpioInputViewModel : ContainerViewModel, IGpiVm, IHasLabel
	{
		/// <summary>
		/// Set once from the constructor argument and stored as given, null included. It is
		/// readonly and Label has only a getter, so it never changes.
		/// </summary>
		private readonly string _label;

		private int _gpiNumber;

		private LedSwitchAssignerControlViewModel _gpInput;

		#region Ctor
		public GpioInputViewModel(string label)
		{
			_label = label;
			this.AddChildren(new ViewModel[]
			{
				GpInput = new LedSwitchAssignerControlViewModel()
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

		#region GpiNumber
		[ScopeIndexSpecifierProperty]
		public int GpiNumber
        {
			get
			{
				return this._gpiNumber;
			}
			set
			{
				this._gpiNumber = value;
			}
		}
		#endregion

		#region GpInput

		/// <summary>
		/// Tagged with the name "State" and GpioInputParameterId.Value, which differs from the
		/// property name GpInput.
		/// </summary>
		[AssignableGpioInputControl("State", GpioInputParameterId.Value)]
		public LedSwitchAssignerControlViewModel GpInput
        {
			get
			{
				return this._gpInput;
			}
			private  set
			{
				this._gpInput = value;
			}
		}
		#endregion
	}
}
