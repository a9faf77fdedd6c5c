/*
 * Builds the digital input and output channel view models for a device from two counts, exposes
 * them as read-only observable lists, and groups consecutive channels into numbered pairs. The
 * constructor fills the channel lists first because pair creation indexes into them, then
 * registers the channels and pairs as children. The selection properties each hold one chosen
 * input or output channel and raise change notifications, and SelectFirstAvailableChannel resets
 * them to the first channel of each list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;


namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public class DigitalChannelsViewModel : ContainerViewModel, IAesChannelsVm
    {

        #region  Ctor

        public DigitalChannelsViewModel(ushort digitalInputCount, ushort digitalOutputCount)
        {

            // Channel numbers run from 1 to the count; a count of zero gives an empty list and no
            // pairs.
            var dmc = new ObservableCollection<IChannelVm>(Enumerable.Range(1, digitalInputCount).Select(channelNumber => new DigitalInputChannelViewModel() { ChannelNumber = channelNumber }));
            AesInputs = new ReadOnlyObservableCollection<IChannelVm>(dmc);
            var dmc1 = new ObservableCollection<IChannelVm>(Enumerable.Range(1, digitalOutputCount).Select(channelNumber => new DigitalOutputChannelViewModel() { ChannelNumber = channelNumber }));
            AesOutputs = new ReadOnlyObservableCollection<IChannelVm>(dmc1);
            // The casts cannot fail because every element was created as the concrete input or
            // output channel type just above.
            AddChildren(dmc.Cast<DigitalInputChannelViewModel>());
            AddChildren(dmc1.Cast<DigitalOutputChannelViewModel>());
            // Integer division drops an odd last channel: with 5 inputs, Range(1, 2) makes pair 1
            // from channels 1 and 2 and pair 2 from channels 3 and 4, leaving channel 5 unpaired.
            // The collection constructor enumerates the Select at once, so AesInputs must already
            // be set.
            var channelPairVms = new ObservableCollection<IChannelPairVm>(Enumerable.Range(1, digitalInputCount / 2).Select(CreateInputPair));
            AesInputPairs = new ReadOnlyObservableCollection<IChannelPairVm>(channelPairVms);

            var channelPairVmcs = new ObservableCollection<IChannelPairVm>(Enumerable.Range(1, digitalOutputCount / 2).Select(CreateOutputPair));
            AesOutputPairs = new ReadOnlyObservableCollection<IChannelPairVm>(channelPairVmcs);
            AddChildren(channelPairVms.Cast<DigitalInputChannelPairViewModel>());
            AddChildren(channelPairVmcs.Cast<DigitalOutputChannelPairViewModel>());
        }



        #endregion Ctor

        #region Member Definitions

        #region  Channels

        [AssignableComponent("AesInputs")]
        public ReadOnlyObservableCollection<IChannelVm> AesInputs { get; private set; }
        [AssignableComponent("AesOutputs")]
        public ReadOnlyObservableCollection<IChannelVm> AesOutputs { get; private set; }

        #endregion Channels

        #region ChannelPairs

        [AssignableComponent("AesInputPairs")]
        public ReadOnlyObservableCollection<IChannelPairVm> AesInputPairs { get; private set; }
        [AssignableComponent("AesOutputPairs")]
        public ReadOnlyObservableCollection<IChannelPairVm> AesOutputPairs { get; private set; }

        #endregion ChannelPairs

        #region Selection
        private IChannelVm _selectedInputChannel;
        public IChannelVm SelectedInputChannel
        {
            get
            {
                return _selectedInputChannel;
            }
            set
            {
                // The == test compares references, so setting the same channel again raises no
                // notification.
                if (value == _selectedInputChannel) return;
                _selectedInputChannel = value;
                OnPropertyChanged("SelectedInputChannel");
            }
        }

        private IChannelVm _selectedOutputChannel;
        public IChannelVm SelectedOutputChannel
        {
            get
            {
                return _selectedOutputChannel;
            }
            set
            {
                if (value == _selectedOutputChannel) return;
                _selectedOutputChannel = value;
                OnPropertyChanged("SelectedOutputChannel");
            }
        }

        #endregion Selection

        #endregion Member Definitions

        #region Member Functions

        public void SelectFirstAvailableChannel(bool isInput, bool isOutput)
        {
            // FirstOrDefault yields null for an empty list, which clears the selection; a false
            // flag leaves that side untouched.
            if (isInput) SelectedInputChannel = AesInputs?.FirstOrDefault();
            if (isOutput) SelectedOutputChannel = AesOutputs?.FirstOrDefault();
        }

        private DigitalInputChannelPairViewModel CreateInputPair(int pairIndex)
        {
            // pairIndex is 1-based: pair n takes list positions 2n-2 and 2n-1, so pair 3 uses
            // positions 4 and 5, which are channels 5 and 6.
            return new DigitalInputChannelPairViewModel(AesInputs[pairIndex * 2 - 2], AesInputs[pairIndex * 2 - 1])
            {
                Index = pairIndex
            };
        }

        private DigitalOutputChannelPairViewModel CreateOutputPair(int pairIndex)
        {
            return new DigitalOutputChannelPairViewModel(AesOutputs[pairIndex * 2 - 2], AesOutputs[pairIndex * 2 - 1])
            {
                Index = pairIndex
            };
        }

        #endregion Member Functions

    }
}
