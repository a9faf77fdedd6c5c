/*
 * Represents one general-purpose output with an LED switch for its state and a nested ownership
 * view model, plus a fixed label and an index number. Both children are created and registered
 * together in the constructor.
 */
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	[ScopeNamePrefix("Output.")]
	public class GpioOutputViewModel : ContainerViewModel, IGpoVm, IOwnable, IHasLabel
	{
		private readonly string _label;

		/// <summary>
		/// The field is readonly yet assigned inside the AddChildren array initializer. The
		/// language allows this because the assignment runs within the constructor.
		/// </summary>
		private readonly GpioOutputOwnershipViewModel _ownership;

		private int _gpoNumber;

		private LedSwitchAssignerControlViewModel _gpOutput;

		#region Ctor
		public GpioOutputViewModel(string label)
		{
			_label = label;
			this.AddChildren(new ViewModel[]
			{
				GpOutput = new LedSwitchAssignerControlViewModel(),
				_ownership = new GpioOutputOwnershipViewModel()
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

		[AssignableGpioOutputControl("State", GpioOutputParameterId.Value)]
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

		#region Ownership
		/// <summary>
		/// Getter only, returning the concrete ownership object as IOwnership. Like the digital
		/// input channel's Ownership, it is tagged as a component.
		/// </summary>
		[AssignableComponent("Ownership")]
		public IOwnership Ownership
        {
			get
			{
				return this._ownership;
			}
		}
		#endregion
	}
}
