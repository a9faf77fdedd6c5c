/*
 * Builds the channel-level view model for a stage box. It holds three device-wide controls, fixed
 * collections of numbered input and output channel view models, and the currently selected input
 * and output channel. The constructor creates every child once and passes all of them to
 * AddChildren. The channel collections are read-only wrappers, so their membership stays fixed
 * after construction. Selection changes raise a notification only when the value really changes,
 * and SetSelectedChannel can clear either selection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DanteStageBox;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public class ChannelsVm : ContainerViewModel, IChannelsVm
    {
        public ChannelsVm(int inputCount = 0, int outputCount = 0)
        {
            AddChildren(AnySignalClipped = new LedAssignerControlViewModel(), ClearAllChannelAttentions = new LedSwitchAssignerControlViewModel(),
                AnyAttentionEngaged = new LedAssignerControlViewModel());
            // Channel numbers start at 1, so an inputCount of 3 yields channels 1, 2 and 3, and a
            // count of 0 yields an empty collection. A negative count makes Enumerable.Range throw
            // ArgumentOutOfRangeException.
            Inputs =
                new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(Enumerable.Range(1, inputCount)
                    .Select(channelNumber => new InputChannelVm { ChannelNumber = channelNumber }).Cast<IChannelVm>().ToArray()));
            Outputs =
                new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(Enumerable.Range(1, outputCount)
                    .Select(channelNumber => new OutputChannelVm { ChannelNumber = channelNumber }).Cast<IChannelVm>().ToArray()));

            // Casting back to the concrete types succeeds because every element was created above
            // as InputChannelVm or OutputChannelVm. An element of any other IChannelVm type would
            // make Cast throw when AddChildren enumerates it.
            AddChildren(Inputs.Cast<InputChannelVm>());
            AddChildren(Outputs.Cast<OutputChannelVm>());
        }

        [AssignableDeviceControl("AnySignalClipped", DeviceParameterId.AnySignalClipped)]
        public LedAssignerControlViewModel AnySignalClipped { get; private set; }

        [AssignableDeviceControl("ClearAllAttentions", DeviceParameterId.AttentionClearAll)]
        public LedSwitchAssignerControlViewModel ClearAllChannelAttentions { get; private set; }

        [AssignableDeviceControl("AnyAttentionEngaged", DeviceParameterId.AnyAttentionEngaged)]
        public LedAssignerControlViewModel AnyAttentionEngaged { get; private set; }

        public IChannelVm SelectedInputChannel
        {
            get { return _selectedInputChannel; }
            set
            {
                // The reference comparison skips redundant assignments, so bound views are not
                // notified when the same channel is selected again.
                if (value == _selectedInputChannel) return;
                _selectedInputChannel = value;
                OnPropertyChanged("SelectedInputChannel");
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get { return _selectedOutputChannel; }
            set
            {
                if (value == _selectedOutputChannel) return;
                _selectedOutputChannel = value;
                OnPropertyChanged("SelectedOutputChannel");
            }
        }

        private IChannelVm _selectedInputChannel;
        private IChannelVm _selectedOutputChannel;

        /// <summary>
        /// Nothing happens unless reset is true, so a call with reset false is a no-op. Passing
        /// true for both flags with reset true clears both selections. Each setter raises its
        /// notification only if a channel was actually selected.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            if (isInput && reset) SelectedInputChannel = null;

            if (isOutput && reset) SelectedOutputChannel = null;
        }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelVm> Inputs { get; private set; }

        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<IChannelVm> Outputs { get; private set; }
    }
}
