/*
 * Models one digital output channel for the UI with six child view models: name, label, label
 * reset, mute, signal meter and clip flag. It mirrors DigitalInputChannelViewModel but has no
 * ownership child, uses the "DigitalOutput." scope prefix, and binds each control through
 * DigitalOutputControl to a DigitalOutputParameterId. The constructor creates and registers all
 * six children in one call, and private setters leave it the only place they are assigned.
 */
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
    [ScopeNamePrefix("DigitalOutput.")]
    public class DigitalOutputChannelViewModel : ContainerViewModel, IOutputChannelVm, IChannelVm
    {
        #region Attributes
        /// <summary>
        /// Holds the 1-based number set by DigitalChannelsViewModel, and is 0 until then.
        /// </summary>
        private int channelNumber;

        private LabelDisplayViewModel name;
        private ValueDisplayStringViewModel label;
        private LedSwitchAssignerControlViewModel resetLabel;

        private LedSwitchAssignerControlViewModel mute;

        private MeterViewModel signalLevel;
        private LedSwitchAssignerControlViewModel signalLevelClipFlag;
        #endregion

        #region Constructors
        /// <summary>
        /// Each assignment expression returns the new instance, so every property refers to the
        /// same object that is registered as a child.
        /// </summary>
        public DigitalOutputChannelViewModel()
        {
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
        /// Marked as the scope index and set through an object initializer after construction; the
        /// setter raises no change notification.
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
        /// Outputs bind through DigitalOutputControl rather than DigitalInputControl as inputs do. As with
        /// inputs, Name binds to DstLabel and Label to DstName.
        /// </summary>
        [DigitalOutputControl(nameof(Name), DigitalOutputParameterId.BrandLabel)]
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

        /// <summary>
        /// Label is bound to TailLabel, while Name above is bound to BrandLabel.
        /// </summary>
        [DigitalOutputControl(nameof(Label), DigitalOutputParameterId.TailLabel)]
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

        [DigitalOutputControl(nameof(ResetLabel), DigitalOutputParameterId.ResetLabel)]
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

        /// <summary>
        /// The Mute switch is bound to DigitalOutputParameterId.Polarity; the property name and the
        /// parameter name differ, so trace this binding by the attribute rather than by the
        /// property name.
        /// </summary>
        [DigitalOutputControl(nameof(Mute), DigitalOutputParameterId.Polarity)]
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

        /// <summary>
        /// Bound to the MeterSlot parameter, just as the input meter is bound to a meter slot id.
        /// </summary>
        [DigitalOutputControl(nameof(SignalLevel), DigitalOutputParameterId.MeterSlot)]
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

        /// <summary>
        /// The clip flag is bound to the Overload parameter.
        /// </summary>
        [DigitalOutputControl(nameof(SignalLevelClipFlag), DigitalOutputParameterId.Overload)]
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
