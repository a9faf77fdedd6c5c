#region using

using SB_16_12.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

#endregion

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// One digital output channel, addressed by the "DigitalOutput." prefix and ChannelNumber.
    /// Unlike inputs it has no ownership block.
    /// </summary>
    [ScopeNamePrefix("DigitalOutput.")]
    public class DigitalOutputChannelViewModel : ContainerViewModel, IOutputChannelVm
    {
        #region Attributes
        private int channelNumber;

        private LabelDisplayViewModel name;
        private ValueDisplayStringViewModel label;
        private LedSwitchAssignerControlViewModel resetLabel;

        private LedSwitchAssignerControlViewModel mute;

        private MeterViewModel signalLevel;
        private LedSwitchAssignerControlViewModel signalLevelClipFlag;
        #endregion

        #region Constructors
        public DigitalOutputChannelViewModel()
        {
            // Each control is created and registered once; setters are private, so they cannot be
            // swapped after construction.
            AddChildren(this.Name = new LabelDisplayViewModel(),
                        this.Label = new ValueDisplayStringViewModel(),
                        this.ResetLabel = new LedSwitchAssignerControlViewModel(),
                        this.Mute = new LedSwitchAssignerControlViewModel(),
                        this.SignalLevel = new MeterViewModel(),
                        this.SignalLevelClipFlag = new LedSwitchAssignerControlViewModel());
        }
        #endregion

        #region Properties
        /// <summary>
        /// Scope index for this channel; the parent assigns 1-based numbers.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber
        {
            get
            {
                return this.channelNumber;
            }
            set
            {
                this.channelNumber = value;
            }
        }

        /// <summary>
        /// Outputs bind through MemoryConverter rather than MenuItemStack as inputs do. As with
        /// inputs, Name binds to DstLabel and Label to DstName.
        /// </summary>
        [MemoryConverter(nameof(Name), DigitalOutputParameterId.DstLabel)]
        public LabelDisplayViewModel Name
        {
            get
            {
                return this.name;
            }
            private set
            {
                this.name = value;
            }
        }

        [MemoryConverter(nameof(Label), DigitalOutputParameterId.DstName)]
        public ValueDisplayStringViewModel Label
        {
            get
            {
                return this.label;
            }
            private set
            {
                this.label = value;
            }
        }

        [MemoryConverter(nameof(ResetLabel), DigitalOutputParameterId.DstResetLabel)]
        public LedSwitchAssignerControlViewModel ResetLabel
        {
            get
            {
                return this.resetLabel;
            }
            private set
            {
                this.resetLabel = value;
            }
        }

        [MemoryConverter(nameof(Mute), DigitalOutputParameterId.DstMute)]
        public LedSwitchAssignerControlViewModel Mute
        {
            get
            {
                return this.mute;
            }
            private set
            {
                this.mute = value;
            }
        }

        [MemoryConverter(nameof(SignalLevel), DigitalOutputParameterId.DstVuMeter)]
        public MeterViewModel SignalLevel
        {
            get
            {
                return this.signalLevel;
            }
            private set
            {
                this.signalLevel = value;
            }
        }

        [MemoryConverter(nameof(SignalLevelClipFlag), DigitalOutputParameterId.DstClip)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag
        {
            get
            {
                return this.signalLevelClipFlag;
            }
            private set
            {
                this.signalLevelClipFlag = value;
            }
        }
        #endregion
    }
}
