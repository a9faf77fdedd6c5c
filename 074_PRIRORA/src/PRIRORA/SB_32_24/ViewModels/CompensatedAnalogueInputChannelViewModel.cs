/*
 * Models compensated analogue inputs as a tree of child view models. Each channel builds its
 * controls in its constructor and registers them with AddChildren. It keeps both a mic and a line
 * gain view model. The mode control's ValueName decides, through GetSelectedGainChannel, which of
 * the two RealValVm, CurrentGain and CurrentGainLabel expose, and a ValueName change re-raises all
 * three. CompensatedChannelsViewModel creates one channel per analogue input, numbered from 1, and
 * exposes them as a read-only list. It also tracks the selected input and output channel, raising
 * notifications only on a real change.
 */
namespace PRIRORA.SB_32_24.ViewModels
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using global::SB_32_24.ViewModels;
    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.UIFramework.Assigner.Annotations;
    using PRIRORA.UtilsLib;
    using Controls = PRIRORA.TempestDante.IODevice.ViewModels;
    using ControlsInterfaces = PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;

    /// <summary>
    /// A single input channel. It passes itself to the line and mic view models it creates, and it
    /// implements IHasCompensationSignalClipFlags, the interface the compensated gain value view
    /// models take in their constructors.
    /// </summary>
    [ScopeNamePrefix("Input.")]
    public class CompensatedAnalogueInputChannelViewModel: ContainerViewModel, Controls.IOwnable, Controls.IInputChannelVm, Controls.IChannelVm, ControlsInterfaces.IHasCompensationSignalClipFlags
    {
        /// <summary>
        /// Backing field with no change notification; the channels container sets it through an
        /// object initializer when it creates each channel.
        /// </summary>
        private int channelNumber;

        private LabelDisplayViewModel name;
        private ValueDisplayStringViewModel label;
        private LedSwitchAssignerControlViewModel resetLabel;
        private LedSwitchAssignerControlViewModel attention;
        private Controls.IOwnership ownership;
        private LedSwitchAssignerControlViewModel padEnable;
        private EnumValueNameAssignerControlViewModel micLineSelect;
        private LedSwitchAssignerControlViewModel mute;
        private MeterViewModel signalLevel;
        private LedSwitchAssignerControlViewModel signalLevelClipFlag;
        private LedSwitchAssignerControlViewModel compensatedSignalClipFlag;
        private Controls.IChannelGainVm micViewModel;
        private Controls.IChannelGainVm lineViewModel;

        public CompensatedAnalogueInputChannelViewModel()
        {
            // Each assignment inside the argument list both sets the property and yields the
            // instance to register, so every child built here is also a registered child. The as
            // casts turn interface-typed assignment results back into their concrete types; the
            // object was just created with that type, so the cast never yields null.
            this.AddChildren(
                this.Name = new LabelDisplayViewModel(),
                this.Label = new ValueDisplayStringViewModel(),
                this.ResetLabel = new LedSwitchAssignerControlViewModel(),
                this.Attention = new LedSwitchAssignerControlViewModel(),
                (this.Ownership = new CompensatedAnalogueInputChannelOwnershipViewModel()) as CompensatedAnalogueInputChannelOwnershipViewModel,
                this.PadEnable = new LedSwitchAssignerControlViewModel(),
                this.MicLineSelect = new GenericEnumValueNameAssignerControlViewModel(),
                this.Mute = new LedSwitchAssignerControlViewModel(),
                this.SignalLevel = new MeterViewModel(),
                this.SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                this.CompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
                (this.LineViewModel = new CompensatedAnalogueInputChannelLineViewModel(this)) as CompensatedAnalogueInputChannelLineViewModel,
                (this.MicViewModel = new CompensatedAnalogueInputChannelMicViewModel(this)) as CompensatedAnalogueInputChannelMicViewModel);

            // Without this handler, RealValVm, CurrentGain and CurrentGainLabel would keep showing
            // the previous mode's gain after the mode changes, because they are computed on read
            // and raise nothing themselves.
            this.MicLineSelect.PropertyChanged += this.OnMicLineSelectPropertyChanged;
        }

        private void OnMicLineSelectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a ValueName change can alter the selected gain channel; other property changes
            // on the mode control are ignored.
            if (e.PropertyName.Equals(nameof(EnumValueNameAssignerControlViewModel.ValueName)))
            {
                this.OnPropertyChanged(nameof(this.RealValVm));
                this.OnPropertyChanged(nameof(this.CurrentGain));
                this.OnPropertyChanged(nameof(this.CurrentGainLabel));
            }
        }

        /// <summary>
        /// Setting raises no notification; CompensatedChannelsViewModel assigns the numbers 1 to n
        /// when it builds its inputs.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber
        {
            get => this.channelNumber;
            set => this.channelNumber = value;
        }

        /// <summary>
        /// Like the other control properties here, the setter is private and used only by the
        /// constructor, so the exposed instance is always the one registered with AddChildren.
        /// </summary>
        [CompensatedAnalogueInputControl("Name", CompensatedAnalogueInputParameterId.Name)]
        public LabelDisplayViewModel Name
        {
            get => this.name;
            private set => this.name = value;
        }

        [CompensatedAnalogueInputControl("Label", CompensatedAnalogueInputParameterId.LocalLabel)]
        public ValueDisplayStringViewModel Label
        {
            get => this.label;
            private set => this.label = value;
        }

        [CompensatedAnalogueInputControl("ResetLabel", CompensatedAnalogueInputParameterId.ResetLabel)]
        public LedSwitchAssignerControlViewModel ResetLabel
        {
            get => this.resetLabel;
            private set => this.resetLabel = value;
        }

        /// <summary>
        /// Declared as the interface but holds the
        /// CompensatedAnalogueInputChannelOwnershipViewModel built in the constructor; it is tagged
        /// as a component rather than as a single control.
        /// </summary>
        [AssignableComponent("Ownership")]
        public Controls.IOwnership Ownership
        {
            get => this.ownership;
            private set => this.ownership = value;
        }

        [CompensatedAnalogueInputControl("Attention", CompensatedAnalogueInputParameterId.LimiterTrimState)]
        public LedSwitchAssignerControlViewModel Attention
        {
            get => this.attention;
            private set => this.attention = value;
        }

        [CompensatedAnalogueInputControl("Pad", CompensatedAnalogueInputParameterId.PadState)]
        public LedSwitchAssignerControlViewModel PadEnable
        {
            get => this.padEnable;
            private set => this.padEnable = value;
        }

        [CompensatedAnalogueInputControl("Mode", CompensatedAnalogueInputParameterId.Mode)]
        public EnumValueNameAssignerControlViewModel MicLineSelect
        {
            get => this.micLineSelect;
            private set => this.micLineSelect = value;
        }

        [CompensatedAnalogueInputControl("Mute", CompensatedAnalogueInputParameterId.Mute)]
        public LedSwitchAssignerControlViewModel Mute
        {
            get => this.mute;
            private set => this.mute = value;
        }

        [CompensatedAnalogueInputControl("SignalLevel", CompensatedAnalogueInputParameterId.MeterState)]
        public MeterViewModel SignalLevel
        {
            get => this.signalLevel;
            private set => this.signalLevel = value;
        }

        [CompensatedAnalogueInputControl("SignalLevelClipFlag", CompensatedAnalogueInputParameterId.SignalPresent)]
        public LedSwitchAssignerControlViewModel SignalLevelClipFlag
        {
            get => this.signalLevelClipFlag;
            private set => this.signalLevelClipFlag = value;
        }

        [SuppressMessage("CPPSTYLECOP.VCCSHARPSTYLECOPWRAPPER.STYLECOP.DOCUMENTATION.RULES", "SA1618:GenericTypeParametersMustBeDocumented", Justification = "Reviewed.")]
        public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; }

        [CompensatedAnalogueInputControl("CompensatedSignalClipFlag", CompensatedAnalogueInputParameterId.NoiseCompletedFlagState)]
        public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag
        {
            get => this.compensatedSignalClipFlag;
            private set => this.compensatedSignalClipFlag = value;
        }

        /// <summary>
        /// Both gain view models exist for the whole life of the channel; the mode only decides
        /// which one the derived gain properties expose.
        /// </summary>
        [AssignableComponent("Mic")]
        public Controls.IChannelGainVm MicViewModel
        {
            get => this.micViewModel;
            private set => this.micViewModel = value;
        }

        [AssignableComponent("Line")]
        public Controls.IChannelGainVm LineViewModel
        {
            get => this.lineViewModel;
            private set => this.lineViewModel = value;
        }

        /// <summary>
        /// Compares ValueName with the enum member names using ordinal, case-sensitive string
        /// equality: "Mic" gives MicViewModel, "Line" gives LineViewModel, and any other text, such
        /// as "mic", gives null. ValueName must be non-null, or the Equals call throws.
        /// </summary>
        private Controls.IChannelGainVm GetSelectedGainChannel()
        {
            if (this.MicLineSelect.ValueName.Equals(NetworkTypes.AnalogueInputMode.Mic.ToString()))
            {
                return this.MicViewModel;
            }
            else if (this.MicLineSelect.ValueName.Equals(NetworkTypes.AnalogueInputMode.Line.ToString()))
            {
                return this.LineViewModel;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Null when the mode matches neither enum member; the null-conditional guards only that
        /// case, so the selected channel's Gain and its RealValueViewModel must be non-null.
        /// </summary>
        public RealValueViewModel RealValVm
        {
            get
            {
                var selectedChannel = this.GetSelectedGainChannel();
                return selectedChannel?.Gain.RealValueViewModel.Value;
            }
        }

        /// <summary>
        /// Recomputed on each read and re-raised by OnMicLineSelectPropertyChanged; null in the
        /// same unknown-mode case as RealValVm.
        /// </summary>
        public ISelectableRealValue CurrentGain
        {
            get
            {
                return this.GetSelectedGainChannel()?.Gain;
            }
        }

        /// <summary>
        /// Label of the selected gain channel, or null when the mode is neither Mic nor Line.
        /// </summary>
        public ValueDisplayStringViewModel CurrentGainLabel
        {
            get
            {
                return this.GetSelectedGainChannel()?.GainLabel;
            }
        }
    }

    /// <summary>
    /// Holds the device-wide LED controls, the fixed list of input channels, and the current input
    /// and output selection.
    /// </summary>
    public class CompensatedChannelsViewModel: ContainerViewModel, Controls.IChannelsVm, Controls.IHasChannelSignalLevels, Controls.IHasChannelAttentions
    {
        private LedAssignerControlViewModel anySignalClipped;
        private LedAssignerControlViewModel anyAttentionEngaged;
        private ReadOnlyObservableCollection<Controls.IChannelVm> inputs;
        private Controls.IChannelVm selectedInputChannel;
        private Controls.IChannelVm selectedOutputChannel;

        /// <summary>
        /// With the default count of 0 the input list is empty; a negative count makes
        /// Enumerable.Range throw ArgumentOutOfRangeException.
        /// </summary>
        public CompensatedChannelsViewModel(int analogueInputCount = 0)
        {
            this.AddChildren(
                this.AnySignalClipped = new LedAssignerControlViewModel(),
                this.AnyAttentionEngaged = new LedAssignerControlViewModel());
            // Range(1, n) numbers channels from 1: for n = 3 it creates channels 1, 2 and 3 in
            // that order. The ObservableCollection constructor copies the sequence, so each
            // channel is created once here.
            var inputsModifiable = new ObservableCollection<Controls.IChannelVm>(
                Enumerable.Range(1, analogueInputCount)
                    .Select((number) => new CompensatedAnalogueInputChannelViewModel { ChannelNumber = number }));
            // The modifiable collection stays local, so after construction no inputs can be added
            // or removed through this class; the read-only wrapper still forwards the collection's
            // change notifications.
            this.Inputs = new ReadOnlyObservableCollection<Controls.IChannelVm>(inputsModifiable);
            // Cast yields the same channel instances held by the collection, so the registered
            // children and the Inputs entries are the same objects.
            this.AddChildren(inputsModifiable.Cast<CompensatedAnalogueInputChannelViewModel>());
        }

        [SuppressMessage("CPPSTYLECOP.VCCSHARPSTYLECOPWRAPPER.STYLECOP.DOCUMENTATION.RULES", "SA1618:GenericTypeParametersMustBeDocumented", Justification = "Reviewed.")]
        public LedSwitchAssignerControlViewModel ClearAllChannelAttentions
        {
            get;
        }

        [CompensatedDeviceControl("AnySignalClipped", CompensatedDeviceParameterId.LatchedOr)]
        public LedAssignerControlViewModel AnySignalClipped
        {
            get => this.anySignalClipped;
            private set => this.anySignalClipped = value;
        }

        [CompensatedDeviceControl("AnyAttentionEngaged", CompensatedDeviceParameterId.AnyAttentionEngaged)]
        public LedAssignerControlViewModel AnyAttentionEngaged
        {
            get => this.anyAttentionEngaged;
            private set => this.anyAttentionEngaged = value;
        }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<Controls.IChannelVm> Inputs
        {
            get => this.inputs;
            private set => this.inputs = value;
        }

        [SuppressMessage("CPPSTYLECOP.VCCSHARPSTYLECOPWRAPPER.STYLECOP.DOCUMENTATION.RULES", "SA1618:GenericTypeParametersMustBeDocumented", Justification = "Reviewed.")]
        public ReadOnlyObservableCollection<Controls.IChannelVm> Outputs { get; }

        /// <summary>
        /// Gets or sets the view model of whichever input channel is selected in the device window.
        /// </summary>
        public Controls.IChannelVm SelectedInputChannel
        {
            get => this.selectedInputChannel;

            set
            {
                // Interface-typed operands compare by reference, so assigning the same instance
                // again, or null over null, raises no notification.
                if (value == this.selectedInputChannel)
                {
                    return;
                }

                this.selectedInputChannel = value;
                this.OnPropertyChanged(nameof(this.SelectedInputChannel));
            }
        }

        /// <summary>
        /// Gets or sets the view model of whichever output channel is selected in the device window.
        /// </summary>
        public Controls.IChannelVm SelectedOutputChannel
        {
            get => this.selectedOutputChannel;

            set
            {
                // Same reference check as SelectedInputChannel.
                if (value == this.selectedOutputChannel)
                {
                    return;
                }

                this.selectedOutputChannel = value;
                this.OnPropertyChanged(nameof(this.SelectedOutputChannel));
            }
        }

        /// <summary>
        /// Clears the <see cref="SelectedInputChannel"/> and/or <see cref="SelectedOutputChannel"/>
        /// property depending on the specified <paramref name="isInput"/>, <paramref name="isOutput"/>
        /// and <paramref name="reset"/> arguments.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            // This method only clears: with reset false it does nothing, and it never selects a
            // channel. For example, (true, false, true) clears only the input selection and (true,
            // true, true) clears both.
            if (isInput)
            {
                if (reset)
                {
                    this.SelectedInputChannel = null;
                }
            }

            // The output selection is cleared only when both isOutput and reset are true.
            if (isOutput && reset)
            {
                this.SelectedOutputChannel = null;
            }
        }
    }
}
