/*
 * Groups two output channel view models into an indexed pair with an enable flag. Unlike the input
 * pair, it creates and registers no child controls and carries no scope attributes. First and
 * Second are only held as references.
 */
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using System;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	public class DigitalOutputChannelPairViewModel : ContainerViewModel, IOutputChannelPairVm, IChannelPairVm
	{
		#region variables
		private int _index;

		private IChannelVm _first;

		private IChannelVm _second;

		private bool _enabled = true;
		#endregion

		#region Ctor
		public DigitalOutputChannelPairViewModel(IChannelVm first, IChannelVm second)
		{
			First = first;
			Second = second;
		}
		#endregion

		#region Index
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
				// Equal values are skipped, so OnPropertyChanged("Enabled") fires only on a
				// change. From the default true, only setting false raises it.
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
