/*
 * Builds the analogue input and output channel view models for a device and exposes them as
 * read-only observable collections, alongside a clip LED and the currently selected input and
 * output. The constructor picks each input's type from its 1-based channel number. Numbers listed
 * in analogueInputsWithMic become mic channels. The rest become line channels, with or without
 * gain depending on one flag. Every created channel and the clip LED are registered through
 * AddChildren, grouped by type. SetSelectedChannel can only clear a selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MixedFormatStageBox.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public class AnalogueChannelsViewModel : ContainerViewModel, IChannelsVm, IHasChannelSignalLevels
    {
        readonly ReadOnlyObservableCollection<IChannelVm> _inputs;
        readonly ReadOnlyObservableCollection<IChannelVm> _outputs;
        /// <summary>
        /// Created in the constructor and registered as a child before any channel exists.
        /// </summary>
        readonly LedAssignerControlViewModel _anySignalClipped;

        [AssignableDeviceControl("AnySignalClipped", DeviceParameterId.OwnershipManagement)]
        public LedAssignerControlViewModel AnySignalClipped => _anySignalClipped;

        [AssignableComponent(nameof(Inputs))]
        public ReadOnlyObservableCollection<IChannelVm> Inputs => _inputs;

        [AssignableComponent(nameof(Outputs))]
        public ReadOnlyObservableCollection<IChannelVm> Outputs => _outputs;
        
		private IChannelVm _selectedInput;
		public IChannelVm SelectedInputChannel
		{
			get
			{
				return _selectedInput;
			}

			// The equality check suppresses a change notification when the same channel is
			// assigned again.
			set
			{
				if (value == _selectedInput)
				{
					return;
				}

				_selectedInput = value;
				OnPropertyChanged(nameof(SelectedInputChannel));
			}
		}

        private IChannelVm _selectedOutput;
		public IChannelVm SelectedOutputChannel
		{
			get
			{
				return _selectedOutput;
			}

			set
			{
				if (value == _selectedOutput)
				{
					return;
				}

				_selectedOutput = value;
				OnPropertyChanged(nameof(SelectedOutputChannel));
			}
		}

        /// <summary>
        /// With the default counts of zero, both collections are empty and only the clip LED is
        /// added as a child.
        /// </summary>
        public AnalogueChannelsViewModel(ushort analogueInputCount = 0, ushort analogueOutputCount = 0, ushort[] analogueInputsWithMic = null, bool lineOnlyInputsHaveGain = false)
        {
            AddChildren(_anySignalClipped = new LedAssignerControlViewModel());

            var micChannels = new List<AnalogueInputChannelWithMicViewModel>();
            var lineChannelsWithGain = new List<AnalogueInputChannelWithLineGainViewModel>();
            var lineChannelsWithoutGain = new List<AnalogueInputChannelWithoutMicViewModel>();

            var inputs = new ObservableCollection<IChannelVm>();
            // Numbers run from 1 to analogueInputCount, so analogueInputsWithMic must hold 1-based
            // numbers. AddRange enumerates the lambda, which fills the three typed lists as a side
            // effect before they are used below. For example, a count of 4 with mic {1,2} and the
            // flag true gives mic channels 1 and 2 and line-gain channels 3 and 4.
            inputs.AddRange(Enumerable.Range(1, analogueInputCount).Select<int, IChannelVm>(channelIndex =>
            {
                // A null array means no input gets a mic. A number listed twice still yields one
                // channel, and numbers above the count are ignored.
                if (analogueInputsWithMic != null && Array.Exists(analogueInputsWithMic, i => i == channelIndex))
                {
                    var channel = new AnalogueInputChannelWithMicViewModel { ChannelNumber = channelIndex };
                    micChannels.Add(channel);
	                return channel;
                }

                if (lineOnlyInputsHaveGain)
                {
                    var channel = new AnalogueInputChannelWithLineGainViewModel { ChannelNumber = channelIndex };
                    lineChannelsWithGain.Add(channel);
	                return channel;
                }
                else
                {
                    var channel = new AnalogueInputChannelWithoutMicViewModel { ChannelNumber = channelIndex };
	                lineChannelsWithoutGain.Add(channel);
					return channel;
                }
            }));

            _inputs = new ReadOnlyObservableCollection<IChannelVm>(inputs);

            var outputs = new ObservableCollection<IChannelVm>(Enumerable.Range(1, analogueOutputCount).Select(
                channelIndex => new AnalogueOutputChannelViewModel { ChannelNumber = channelIndex }));
            
            _outputs = new ReadOnlyObservableCollection<IChannelVm>(outputs);

	        // Children are added grouped by type (mic, line with gain, line without gain,
	        // outputs), not in channel-number order.
	        AddChildren(micChannels);
	        AddChildren(lineChannelsWithGain);
	        AddChildren(lineChannelsWithoutGain);
			// The cast succeeds because every output was created as an
			// AnalogueOutputChannelViewModel.
			AddChildren(outputs.Cast<AnalogueOutputChannelViewModel>());
        }
        

        /// <summary>
        /// Only clears selections: with reset false, or with both flags false, nothing changes.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            if (isInput && reset)
            {
                SelectedInputChannel = null;
            }

            if (isOutput && reset)
            {
                SelectedOutputChannel = null;
            }
                
        }
    }
}
