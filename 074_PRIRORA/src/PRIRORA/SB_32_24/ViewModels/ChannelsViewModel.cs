/*
 * Holds the device's analogue input and output channel lists, three device-wide LED controls, and
 * the currently selected input and output channel. The constructor registers the LED controls
 * first, then every input channel, then every output channel, as children, and it numbers each
 * list from 1. The two selection properties are set from outside and raise change notification
 * only when the reference changes; SetSelectedChannel can only clear them.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SB_32_24.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_32_24.ViewModels
{
    public class ChannelsViewModel : ContainerViewModel, IChannelsVm, IHasChannelAttentions, IHasChannelSignalLevels
    {
        private LedAssignerControlViewModel _anySignalClipped;
        private LedSwitchAssignerControlViewModel _clearAllChannelAttentions;
        private LedAssignerControlViewModel _anyAttentionEngaged;
        private ReadOnlyObservableCollection<IChannelVm> _inputs;
        private ReadOnlyObservableCollection<IChannelVm> _outputs;
        private IChannelVm _selectedInputChannel;
        private IChannelVm _selectedOutputChannel;

        /// <summary>
        /// A count of 0 leaves that list empty, and a negative count makes Enumerable.Range throw.
        /// </summary>
        public ChannelsViewModel(int analogueInputCount = 0, int analogueOutputCount = 0)
        {
            // Each property is assigned inside the call, so its backing field is set and the same
            // instance is passed to AddChildren.
            AddChildren(
                AnySignalClipped = new LedAssignerControlViewModel(),
                ClearAllChannelAttentions = new LedSwitchAssignerControlViewModel(),
                AnyAttentionEngaged = new LedAssignerControlViewModel()
            );

            // With analogueInputCount 2, this makes input channels numbered 1 and 2.
            var analogueInputChannels = new ObservableCollection<IChannelVm>(Enumerable
                .Range(1, analogueInputCount)
                .Select(windowID => new AnalogueInputChannelViewModel {ChannelNumber = windowID}));

            Inputs = new ReadOnlyObservableCollection<IChannelVm>(analogueInputChannels);

            var analogueOutputChannels = new ObservableCollection<IChannelVm>(Enumerable
                .Range(1, analogueOutputCount)
                .Select(windowID => new AnalogueOutputChannelViewModel {ChannelNumber = windowID}));

            Outputs = new ReadOnlyObservableCollection<IChannelVm>(analogueOutputChannels);

            // The casts hold because each list was filled only with the matching concrete type
            // above.
            AddChildren(analogueInputChannels.Cast<AnalogueInputChannelViewModel>());
            AddChildren(analogueOutputChannels.Cast<AnalogueOutputChannelViewModel>());
        }

        [DeviceControl("AnySignalClipped", DeviceParameterId.AnySignalOverload)]
        public LedAssignerControlViewModel AnySignalClipped
        {
            get => _anySignalClipped;
            private set => _anySignalClipped = value;
        }

        [DeviceControl("ClearAllAttentions", DeviceParameterId.ClearAllAttention)]
        public LedSwitchAssignerControlViewModel ClearAllChannelAttentions
        {
            get => _clearAllChannelAttentions;
            private set => _clearAllChannelAttentions = value;
        }

        [DeviceControl("AnyAttentionEngaged", DeviceParameterId.AnyAttention)]
        public LedAssignerControlViewModel AnyAttentionEngaged
        {
            get => _anyAttentionEngaged;
            private set => _anyAttentionEngaged = value;
        }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelVm> Inputs
        {
            get => _inputs;
            private set => _inputs = value;
        }

        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<IChannelVm> Outputs
        {
            get => _outputs;
            private set => _outputs = value;
        }

        /// <summary>
        /// Not tagged as an assignable component, so it is plain view state rather than a
        /// device-bound control.
        /// </summary>
        public IChannelVm SelectedInputChannel
        {
            get => _selectedInputChannel;
            set
            {
                // Comparing interface values checks reference identity, so assigning the same
                // channel again raises no notification.
                if (value == _selectedInputChannel)
                    return;

                _selectedInputChannel = value;
                OnPropertyChanged();
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get => _selectedOutputChannel;
            set
            {
                // Same reference check as SelectedInputChannel, so reassigning the current output
                // channel is silent.
                if (value == _selectedOutputChannel)
                    return;

                _selectedOutputChannel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// An input or output selection is cleared only when reset is also true. Neither path
        /// ever selects a channel.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            // For example, isInput true, isOutput false and reset true clears only the input
            // selection, while passing all three as true clears both selections.
            if(isInput && reset)
                SelectedInputChannel = null;

            if (isOutput && reset)
                SelectedOutputChannel = null;
        }
    }
}
