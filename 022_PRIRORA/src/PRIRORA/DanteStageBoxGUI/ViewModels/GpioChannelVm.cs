/*
 * Holds two stage box view models. The first exposes device-wide clip and attention indicators, a
 * clear-all-attentions switch and read-only lists of numbered input and output channel view
 * models. The second exposes a GPIO lock switch plus a GpioRangeVm that is rebuilt whenever the
 * GPIO channel count is set. The channel lists are built once in the constructor and wrapped
 * read-only, so their size is fixed after construction. Members tagged as device controls or
 * assignable components carry the names the assigner framework uses.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DanteStageBox;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public class StageBoxChannelsVm : ViewModel
    {
        private LedAssignerControlViewModel m_anySignalClipped;
        private LedSwitchAssignerControlViewModel m_clearAllChannelAttentions;
        private LedAssignerControlViewModel m_anyAttentionEngaged;
        /// <summary>
        /// Wrapped read-only, and the inner ObservableCollection is not kept, so nothing can add or
        /// remove channels later.
        /// </summary>
        private ReadOnlyObservableCollection<StageBoxInputChannelVm> m_stageBoxInputs;
        private ReadOnlyObservableCollection<StageBoxOutputChannelVm> m_stageBoxOutputs;

        [DeviceControl("AnySignalClipped", DeviceParameterId.AnySignalClipped)]
        public LedAssignerControlViewModel AnySignalClipped
        {
            get { return m_anySignalClipped; }
            private set { m_anySignalClipped = value; }
        }
        [DeviceControl("ClearAllAttentions", DeviceParameterId.ClearAllAttentions)]
        public LedSwitchAssignerControlViewModel ClearAllChannelAttentions
        {
            get { return m_clearAllChannelAttentions; }
            private set { m_clearAllChannelAttentions = value; }
        }
        [DeviceControl("AnyAttentionEngaged", DeviceParameterId.AnyAttentionEngaged)]
        public LedAssignerControlViewModel AnyAttentionEngaged
        {
            get { return m_anyAttentionEngaged; }
            private set { m_anyAttentionEngaged = value; }
        }
        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<StageBoxInputChannelVm> StageBoxInputs
        {
            get { return m_stageBoxInputs; }
            private set { m_stageBoxInputs = value; }
        }
        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<StageBoxOutputChannelVm> StageBoxOutputs
        {
            get { return m_stageBoxOutputs; }
            private set { m_stageBoxOutputs = value; }
        }

        /// <summary>
        /// Channel numbers start at 1, so inputCount 3 yields inputs numbered 1, 2 and 3. A count
        /// of 0, the default, yields an empty list, and a negative count makes Enumerable.Range
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        public StageBoxChannelsVm(int inputCount = 0, int outputCount = 0)
        {
            AnySignalClipped = new LedAssignerControlViewModel();
            ClearAllChannelAttentions = new LedSwitchAssignerControlViewModel();
            AnyAttentionEngaged = new LedAssignerControlViewModel();

            StageBoxInputs = new ReadOnlyObservableCollection<
                StageBoxInputChannelVm>(new ObservableCollection<StageBoxInputChannelVm>(
                Enumerable.Range(1, inputCount).Select(CreateInputChannel).ToArray()));

            StageBoxOutputs = new ReadOnlyObservableCollection<StageBoxOutputChannelVm>(
                new ObservableCollection<StageBoxOutputChannelVm>(
                Enumerable.Range(1, outputCount).Select(CreateOutputChannel).ToArray()));
        }

        /// <summary>
        /// Used as the Select projection, so it receives each number from Enumerable.Range in turn
        /// and stamps it as the channel number.
        /// </summary>
        private static StageBoxInputChannelVm CreateInputChannel(int channelNumber)
        {
            return new StageBoxInputChannelVm { ChannelNumber = channelNumber };
        }
        private static StageBoxOutputChannelVm CreateOutputChannel(int channelNumber)
        {
            return new StageBoxOutputChannelVm { ChannelNumber = channelNumber };
        }
    }

    public class StageBoxGpioVm : ViewModel
    {
        private int m_numberOfGpioChannels;
        /// <summary>
        /// Stays null until NumberOfGpioChannels is first set, since the constructor creates only
        /// Lock.
        /// </summary>
        private GpioRangeVm m_gpioAll;
        private LedSwitchAssignerControlViewModel m_lock;

        public StageBoxGpioVm()
        {
            Lock = new LedSwitchAssignerControlViewModel();
        }

        [AssignableComponent("IO")]
        public GpioRangeVm GpioAll
        {
            get { return m_gpioAll; }
            private set { m_gpioAll = value; }
        }
        [DeviceControl("LockGpio", DeviceParameterId.LockGpio)]
        public LedSwitchAssignerControlViewModel Lock
        {
            get { return m_lock; }
            private set { m_lock = value; }
        }
        public int NumberOfGpioChannels
        {
            get { return m_numberOfGpioChannels; }
            // Every set, even with an unchanged value, replaces GpioAll with a new GpioRangeVm
            // sized to the value and drops the previous instance.
            set
            {
                m_numberOfGpioChannels = value;
                GpioAll = new GpioRangeVm { NumberGpioChannels = value };
            }
        }
    }
}
