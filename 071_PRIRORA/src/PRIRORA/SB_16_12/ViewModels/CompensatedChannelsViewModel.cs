/*
 * Builds the input channel list for a compensated device and the two device-wide status LEDs, and
 * passes all of them to AddChildren in the constructor. Inputs is a read-only wrapper over a
 * collection filled once with analogue input channels numbered from 1. Input and output selection
 * can be set directly, but SetSelectedChannel can only clear them. Outputs and
 * ClearAllChannelAttentions always return null.
 */
#region

using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using SB_16_12.ViewModels;

#endregion


namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Wraps up the Media AnalogueInput channels.
    /// Presents as an IChannelsVm,
    /// </summary>
    public class CompensatedChannelsViewModel : ContainerViewModel, IChannelsVm,
        IHasChannelSignalLevels,
        IHasChannelAttentions
    {
        #region IChannelsVm
        #region IChannelsAttentionsVm

        /// <summary>
        /// This always returns null, so any caller or binding reading it gets no control.
        /// </summary>
        public LedSwitchAssignerControlViewModel ClearAllChannelAttentions
        {
            get { return null; }
        }

        #endregion

        #region IChannelsInfoVm

        /// <summary>
        /// The attribute binds this LED to the device parameter id given here under the name
        /// "AnySignalClipped". The backing field is assigned inside the constructor's AddChildren
        /// call.
        /// </summary>
        [CompensatedDeviceControl("AnySignalClipped", CompensatedDeviceParameterId.OverheatFlagAttribute)]
        public LedAssignerControlViewModel AnySignalClipped
        {
            get { return _anySignalClipped; }
            private set { _anySignalClipped = value; }
        }


        [CompensatedDeviceControl("AnyAttentionEngaged", CompensatedDeviceParameterId.FanFailFlagAttribute)]
        public LedAssignerControlViewModel AnyAttentionEngaged
        {
            get { return _anyAttentionEngaged; }
            private set { _anyAttentionEngaged = value; }
        }

        #endregion
        #endregion

        #region ISelectableChannelsVm

        /// <summary>
        /// Callers cannot add or remove channels through this read-only wrapper. They still see
        /// change notifications from the inner collection built in the constructor.
        /// </summary>
        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelVm> Inputs
        {
            get { return _channels; }
            private set { _channels = value; }
        }

        /// <summary>
        /// This always returns null, so there is never an output channel to select.
        /// </summary>
        public ReadOnlyObservableCollection<IChannelVm> Outputs
        {
            get { return null; }
        }

        public IChannelVm SelectedInputChannel
        {
            get { return _selectedInputChannel; }
            set
            {
                // Assigning the instance already held, including null when nothing is selected,
                // returns early and raises no PropertyChanged.
                if (ReferenceEquals(value, _selectedInputChannel))
                {
                    return;
                }

                _selectedInputChannel = value;
                this.OnPropertyChanged(nameof (SelectedInputChannel));
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get { return _selectedOutputChannel; }
            set
            {
                if (ReferenceEquals(value, _selectedOutputChannel))
                {
                    return;
                }

                _selectedOutputChannel = value;
                this.OnPropertyChanged(nameof (SelectedOutputChannel));
            }
        }

        /// <summary>
        /// An input or output selection is cleared only when reset is also true; no channel is
        /// ever set here, only cleared.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            // Clearing goes through the property setters, so PropertyChanged fires only if a
            // channel was actually selected. For example, (true, true, false) leaves both
            // selections as they are.
            if (isInput && reset)
            {
                this.SelectedInputChannel = null;
            }

            if (isOutput && reset)
            {
                this.SelectedOutputChannel = null;
            }
        }

        #endregion


        /// <summary>
        /// Enumerable.Range(1, analogueInputCount) numbers the channels from 1. A count of 3 gives
        /// channels 1, 2 and 3, the default of 0 gives an empty Inputs, and a negative count makes
        /// Range throw ArgumentOutOfRangeException.
        /// </summary>
        public CompensatedChannelsViewModel(int analogueInputCount = 0)
        {
            this.AddChildren(_anySignalClipped = new LedAssignerControlViewModel(),
                             _anyAttentionEngaged = new LedAssignerControlViewModel());

            var channels = new ObservableCollection<IChannelVm>(
            // inputs ....................................................    
                Enumerable.Range(1, analogueInputCount)
                          .Select(number => new CompensatedAnalogueInputChannelViewModel
                          {
                              ChannelNumber = number
                          }));

            this.Inputs = new ReadOnlyObservableCollection<IChannelVm>(channels);
            // The Cast cannot fail, because every element was created above as
            // CompensatedAnalogueInputChannelViewModel.
            this.AddChildren(channels.Cast<CompensatedAnalogueInputChannelViewModel>());
        }


        #region Data

        private LedAssignerControlViewModel
            _anySignalClipped,
            _anyAttentionEngaged;

        private ReadOnlyObservableCollection<IChannelVm> _channels;

        private IChannelVm
            _selectedInputChannel,
            _selectedOutputChannel; 

        #endregion      
    }
}
