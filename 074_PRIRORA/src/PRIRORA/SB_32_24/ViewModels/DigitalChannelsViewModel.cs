/*
 * Builds the digital input and output channels for the given counts, numbered from 1, and groups
 * neighbouring channels into pairs. The constructor fills read-only observable collections of
 * channels and pairs and passes the concrete objects to AddChildren. The pair constructors take
 * their channels from the collections already built. SelectedInputChannel and
 * SelectedOutputChannel hold the current selection, which SelectFirstAvailableChannel can set to
 * the first channel of either list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SB_32_24.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    public class DigitalChannelsViewModel : ContainerViewModel, IAesChannelsVm
    {
        public DigitalChannelsViewModel(int digitalInputCount, int digitalOutputCount,
            IChannelSwitchesVm switches)
        {
            // ToArray<IChannelVm> types the array by interface to seed the collection; the Cast
            // calls below recover the concrete types for AddChildren and cannot fail, since every
            // element is created here.
            var aesInputArray = Enumerable.Range(1, digitalInputCount).Select(id => new DigitalInputChannelViewModel()
            {
                ChannelNumber = id, 
            })
                .ToArray<IChannelVm>();
            AesInputs = new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(aesInputArray));

            var aesOutputArray = Enumerable.Range(1, digitalOutputCount).Select(id => new DigitalOutputChannelViewModel
            {
                ChannelNumber = id,
            })
                .ToArray<IChannelVm>();
            AesOutputs =
                new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(aesOutputArray));

            AddChildren(aesInputArray.Cast<DigitalInputChannelViewModel>());
            AddChildren(aesOutputArray.Cast<DigitalOutputChannelViewModel>());

            // Pair id takes the channels at indexes 2·id−2 and 2·id−1, so pair 3 joins channels 5
            // and 6. With an odd count such as 5, integer division gives 2 pairs and channel 5
            // stays unpaired. This must run after AesInputs is set, and switches.Inputs needs at
            // least digitalInputCount / 2 entries, one per pair.
            var aesInputPairArray = Enumerable.Range(1, digitalInputCount / 2)
                .Select(id => new DigitalInputChannelPairViewModel(AesInputs[id * 2 - 2],
                    AesInputs[id * 2 - 1], switches.Inputs[id - 1], 24){Index = id})
                .ToArray<IChannelPairVm>();
            AesInputPairs = new ReadOnlyObservableCollection<IChannelPairVm>(
                new ObservableCollection<IChannelPairVm>(aesInputPairArray));

            // Output pairs use the same indexing but take no switch entry.
            var aesOutputPairArray = Enumerable.Range(1, digitalOutputCount / 2)
                .Select(id =>
                    new DigitalOutputChannelPairViewModel(AesOutputs[id * 2 - 2], AesOutputs[id * 2 - 1]))
                .ToArray<IChannelPairVm>();
            AesOutputPairs = new ReadOnlyObservableCollection<IChannelPairVm>(
                new ObservableCollection<IChannelPairVm>(aesOutputPairArray));

            AddChildren(aesInputPairArray.Cast<DigitalInputChannelPairViewModel>());
            AddChildren(aesOutputPairArray.Cast<DigitalOutputChannelPairViewModel>());
        }

        [AssignableComponent(nameof(AesInputs))]
        public ReadOnlyObservableCollection<IChannelVm> AesInputs { get; private set; }

        [AssignableComponent(nameof(AesOutputs))]
        public ReadOnlyObservableCollection<IChannelVm> AesOutputs { get; private set; }

        [AssignableComponent(nameof(AesInputPairs))]
        public ReadOnlyObservableCollection<IChannelPairVm> AesInputPairs { get; private set; }

        [AssignableComponent(nameof(AesOutputPairs))]
        public ReadOnlyObservableCollection<IChannelPairVm> AesOutputPairs { get; private set; }

        public IChannelVm SelectedInputChannel
        {
            get { return _selectedInputChannel; }
            set
            {
                // == on an interface compares references, so assigning the same object again
                // raises no change notice.
                if (value == _selectedInputChannel)
                    return;

                _selectedInputChannel = value;
                OnPropertyChanged(nameof(SelectedInputChannel));
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get { return _selectedOutputChannel; }
            set
            {
                if (value == _selectedOutputChannel)
                    return;

                _selectedOutputChannel = value;
                OnPropertyChanged(nameof(SelectedOutputChannel));
            }
        }

        /// <summary>
        /// FirstOrDefault gives null when the count passed to the constructor was 0, which clears
        /// the selection; a false flag leaves that side's selection as it was.
        /// </summary>
        public void SelectFirstAvailableChannel(bool isInput, bool isOutput)
        {
            if (isInput)
                SelectedInputChannel = AesInputs?.FirstOrDefault();
            if (isOutput)
                SelectedOutputChannel = AesOutputs?.FirstOrDefault();
        }

        private IChannelVm _selectedInputChannel;
        private IChannelVm _selectedOutputChannel;
    }
}
