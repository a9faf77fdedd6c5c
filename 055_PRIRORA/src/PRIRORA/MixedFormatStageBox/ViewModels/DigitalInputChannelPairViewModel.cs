/*
 * Groups two channel view models into an indexed input pair and adds one LED switch for the pair's
 * source input. Only SrcInput is registered as a child. First and Second are stored as given and
 * are not added to this container.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using System;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	[ScopeNamePrefix("DigitalInputPair.")]
	public class DigitalInputChannelPairViewModel : ContainerViewModel, IInputChannelPairVm, IChannelPairVm, IHasSrcInput
	{
		private int _index;

		private LedSwitchAssignerControlViewModel _srcInput;

		private IChannelVm _first;

		private IChannelVm _second;

		private bool _enabled = true;

		#region Ctor
		/// <summary>
		/// Neither argument is checked for null or changed; both are only stored.
		/// </summary>
		public DigitalInputChannelPairViewModel(IChannelVm first, IChannelVm second)
		{
			base.AddChildren(new ViewModel[]
			{
				SrcInput = new LedSwitchAssignerControlViewModel()
			});

			First = first;
			Second = second;
		}
		#endregion
		
		#region IndexSpecifier
		/// <summary>
		/// The setter is plain and raises no property-changed event, unlike Enabled.
		/// </summary>
		[ScopeIndexSpecifierProperty]
		public int Index
        {
			get
			{
				return _index;
			}
			set
			{
				_index = value;
			}
		}
		#endregion
		
		#region SrcInput
		[AssignableDigitalInputPairControl("SrcInput", DigitalInputPairParameterId.Value)]
		public LedSwitchAssignerControlViewModel SrcInput
        {
			get
			{
				return this._srcInput;
			}
			private set
			{
				this._srcInput = value;
			}
		}
		#endregion
		
		#region First
		public IChannelVm First
        {
			get
			{
				return _first;
			}
			private set
			{
				_first = value;
			}
		}
		#endregion
		
		#region Second
		public IChannelVm Second
        {
			get
			{
				return _second;
			}
			private set
			{
				_second = value;
			}
		}
		#endregion
		#region Enabled
		public bool Enabled
        {
			get
			{
				return _enabled;
			}
			set
			{
				// The early return means OnPropertyChanged("Enabled") fires only on a real change.
				// For example, setting true while the value is still the default true raises
				// nothing.
				if (_enabled == value)
                {
					return;
                }
				_enabled = value;
					OnPropertyChanged("Enabled");
			}
		}
		#endregion
	}
}
