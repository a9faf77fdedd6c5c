/*
 * Builds the channel set for a compensated stage box: one input channel view model for each number
 * from 1 to inputCount, plus two LED indicators for any clipped signal and any engaged attention,
 * all registered as children of the container. Outputs and ClearAllChannelAttentions always return
 * null, so only inputs exist here. The selected input and output channels are held in fields and
 * raise a change notification only when the value differs, and SetSelectedChannel can only clear
 * them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DanteStageBoxGUI.ViewModels;
using
                                        PRIRORA.DanteStageBox;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using
                                        PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public class CompensatedChannelsVm : ContainerViewModel, IChannelsVm, IHasChannelAttentions, IHasChannelSignalLevels
    {
        private IChannelVm selectedInputChannel;
        private IChannelVm selectedOutputChannel;

        public CompensatedChannelsVm(int inputCount)
        {
            AddChildren(AnySignalClipped = new LedAssignerControlViewModel(),
                AnyAttentionEngaged = new LedAssignerControlViewModel());

            // For example, an inputCount of 8 gives channels numbered 1 to 8, and 0 gives an empty
            // list. A negative count makes Enumerable.Range throw ArgumentOutOfRangeException.
            Inputs =
                new ReadOnlyObservableCollection<IChannelVm>(
                    new ObservableCollection<IChannelVm>(Enumerable.Range(1, inputCount)
                        .Select(channelNumber => new CompensatedInputChannelVm(){ChannelNumber=channelNumber}).ToArray()));

            // The cast holds because every element was created as CompensatedInputChannelVm just
            // above.
            AddChildren(Inputs.Cast<CompensatedInputChannelVm>());
        }

        [AssignableCompensatedDeviceControl(nameof(AnySignalClipped), CompensatedDeviceParameterId.AnySignalClipped)]
        public LedAssignerControlViewModel AnySignalClipped { get; private set; }

        public LedSwitchAssignerControlViewModel ClearAllChannelAttentions => null;

        [AssignableCompensatedDeviceControl(nameof(AnyAttentionEngaged), CompensatedDeviceParameterId.AnyAttentionEngaged)]
        public LedAssignerControlViewModel AnyAttentionEngaged { get; private set; }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelVm> Inputs { get; private set; }

        public ReadOnlyObservableCollection<IChannelVm> Outputs => null;

        public IChannelVm SelectedInputChannel
        {
            get { return selectedInputChannel; }
            set
            {
                // Reference comparison on the interface skips the notification when the same
                // channel is assigned again.
                if (value == selectedInputChannel) return;
                selectedInputChannel = value;
                OnPropertyChanged(nameof(SelectedInputChannel));
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get { return selectedOutputChannel; }
            set
            {
                if (value == selectedOutputChannel) return;
                selectedOutputChannel = value;
                OnPropertyChanged(nameof(SelectedOutputChannel));
            }
        }

        /// <summary>
        /// A selection is cleared only when reset is true, and nothing here ever sets a channel.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            // Both flags may be true, which clears both selections in one call.
            if (isInput && reset) SelectedInputChannel = null;
            if (isOutput && reset) SelectedOutputChannel = null;
        }
    }
}
