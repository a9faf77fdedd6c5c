/*
 * Builds a device's channel container. It creates three device-wide status and control children,
 * then one read-only list of numbered input channels and one of output channels. It also tracks
 * which input channel and which output channel is selected. The constructor registers every child
 * through AddChildren, including each created channel. SetSelectedChannel is the outside path for
 * clearing a selection.
 */
using System.Linq;
using JetBrains.Annotations;
using SB_16_12.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using System.Collections.ObjectModel;

namespace PRIRORA.SB_16_12.ViewModels
{
    public class ChannelsViewModel : ContainerViewModel , IChannelsVm
    {
        #region Fields

        LedAssignerControlViewModel _anySignalClipped;
        LedSwitchAssignerControlViewModel _clearAllAttentions;
        LedAssignerControlViewModel _anyAttentionEngaged;

        #endregion //Fields

        #region Constructors
        /// <summary>
        /// Both counts default to 0, which leaves Inputs and Outputs empty; a negative count makes
        /// Enumerable.Range throw ArgumentOutOfRangeException.
        /// </summary>
        public ChannelsViewModel(int analogueInputCount = 0,
                                 int analogueOutputCount = 0)
        {
           

            AddChildren(AnySignalClipped =
                            new LedAssignerControlViewModel(),
                        ClearAllChannelAttentions = new LedSwitchAssignerControlViewModel(),
                        AnyAttentionEngaged = new LedAssignerControlViewModel());

            // The query is deferred, but the ObservableCollection constructor enumerates it once,
            // so each channel is created exactly once and numbered from 1; for analogueInputCount
            // = 3 the channels are 1, 2 and 3.
            var inputs = new ObservableCollection<IChannelVm>(
                from channelNum in Enumerable.Range(1, analogueInputCount)
                    select new AnalogueInputChannelViewModel
                    {
                        ChannelNumber = channelNum
                    });
            // Only the read-only wrapper is exposed and the writable collection stays local, so
            // nothing outside can add or remove channels.
            Inputs = new ReadOnlyObservableCollection<IChannelVm>(inputs);

            var outputs = new ObservableCollection<IChannelVm>(
                from channelNum in Enumerable.Range(1, analogueOutputCount)
                select new AnalogueOutputChannelViewModel
                {
                    ChannelNumber = channelNum
                });
            Outputs = new ReadOnlyObservableCollection<IChannelVm>(outputs);

            // Cast walks the already-built collections rather than rerunning the queries, so the
            // same instances held by Inputs and Outputs become children; it cannot fail because
            // every item was created as that concrete type.
            AddChildren(inputs.Cast<AnalogueInputChannelViewModel>());
            AddChildren(outputs.Cast<AnalogueOutputChannelViewModel>());
        }
        #endregion //Constructors

        #region IChannelVm Properties

        [DeviceControl(nameof(AnySignalClipped), DeviceParameterId.OverheatFlagAttribute)]
        public LedAssignerControlViewModel AnySignalClipped
        {
            get { return _anySignalClipped; }
            private set { _anySignalClipped = value; }
        }

        /// <summary>
        /// The name given here is the literal "ClearAllAttentions", not the property name, so
        /// renaming the property leaves it unchanged.
        /// </summary>
        [DeviceControl("ClearAllAttentions", DeviceParameterId.PowerSupplyState)]
        public LedSwitchAssignerControlViewModel ClearAllChannelAttentions
        {
            get { return _clearAllAttentions; }
            private set { _clearAllAttentions = value; }
        }

        [DeviceControl(nameof(AnyAttentionEngaged), DeviceParameterId.FanFailFlagAttribute)]
        public LedAssignerControlViewModel AnyAttentionEngaged
        {
            get { return _anyAttentionEngaged; }
            private set { _anyAttentionEngaged = value; }
        }
        #endregion //Properties

        #region IChannelsVm Members

        [UsedImplicitly]
        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelVm> Inputs { get; private set; }

        [UsedImplicitly]
        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<IChannelVm> Outputs { get; private set; }
        #endregion //IChannelsVm Members

        #region Private Fields

        IChannelVm _selectedIN;
        IChannelVm _selectedOUT;

        #endregion //Fields

        #region Public Properties

        public IChannelVm SelectedInputChannel
        {
            get => _selectedIN;
            set
            {
                // Interfaces cannot overload ==, so this is a reference comparison; assigning the
                // same channel again raises no notification.
                if (value == _selectedIN)
                    return;

                _selectedIN = value;
                OnPropertyChanged(nameof(SelectedInputChannel));
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get => _selectedOUT;
            set
            {
                if (value == _selectedOUT)
                    return;

                _selectedOUT = value;
                OnPropertyChanged(nameof(SelectedOutputChannel));
            }
        }
        #endregion //Properties

        #region Public Methods

        /// <summary>
        /// Does nothing unless reset is true. When it is, it clears the input selection, the output
        /// selection or both, according to the two flags. Each cleared selection raises its own
        /// notification only if one was set.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            if (isInput && reset)
                SelectedInputChannel = null;

            if (isOutput && reset)
                SelectedOutputChannel = null;
        }
        #endregion //Methods

    }
}
