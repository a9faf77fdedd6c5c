/*
 * Holds the view models for one stage-box analogue input channel and exposes the gain of whichever
 * input mode is selected. The constructor creates every child view model, including separate mic
 * and line sub-models, so each property is populated before anything reads it. The private setters
 * leave the constructor as the only place in this class that assigns them. RealValVm and
 * CurrentGain read MicLineSelect's current value name on every get to choose between the mic and
 * line sub-models.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DanteStageBox;
using PRIRORA.NetworkTypes;
using DanteStageBoxGUI.ViewModels;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Input.")]
    public class StageBoxInputChannelVm : UIFramework.ViewModel
    {
        private int channelNumber;
        private LabelDisplayViewModel name;
        private LedSwitchAssignerControlViewModel signalPresent;
        private LedSwitchAssignerControlViewModel pad;
        private EnumValueNameAssignerControlViewModel micLineSelect;
        private ColourAssignerControlViewModel colourGroup;
        private LedSwitchAssignerControlViewModel mute;
        private LedSwitchAssignerControlViewModel lockOut;
        private MeterViewModel signalLevel;
        private LedSwitchAssignerControlViewModel signalClipFlag;
        /// <summary>
        /// Both mode sub-models exist at the same time, and only the one named by MicLineSelect is
        /// surfaced by RealValVm and CurrentGain.
        /// </summary>
        private StageBoxInputChannelMicVm stageBoxInputChannelMicViewModel;
        private StageBoxInputChannelLineVm stageBoxInputChannelLineViewModel;

        public StageBoxInputChannelVm()
        {
            // Every child is created here so the getters never return null. RealValVm and
            // CurrentGain dereference the mic and line sub-models without checks, so those two
            // constructions must stay.
            Name = new LabelDisplayViewModel();
            Attention = new LedSwitchAssignerControlViewModel();
            Pad = new LedSwitchAssignerControlViewModel();
            MicLineSelect = new EnumValueNameAssignerControlViewModel();
            ColourGroup = new ColourAssignerControlViewModel();
            Mute = new LedSwitchAssignerControlViewModel();
            LockOut = new LedSwitchAssignerControlViewModel();
            SignalLevel = new MeterViewModel();
            SignalClipFlag = new LedSwitchAssignerControlViewModel();

            StageBoxInputChannelLineViewModel = new StageBoxInputChannelLineVm();
            StageBoxInputChannelMicViewModel = new StageBoxInputChannelMicVm();
        }

        /// <summary>
        /// The public setter stores the value as given, with no range check, and the attribute
        /// marks it as the index specifier for this view model's scope.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int ChannelNumber
        {
            get { return channelNumber; }
            set { channelNumber = value; }
        }

        [FileStream("Name", AnalogueInputParameterId.Name)]
        public LabelDisplayViewModel Name
        {
            get { return name; }
            private set { name = value; }
        }

        /// <summary>
        /// Attention is backed by the signalPresent field, so both names refer to the same object.
        /// </summary>
        [FileStream("Attention", AnalogueInputParameterId.Attention)]
        public LedSwitchAssignerControlViewModel Attention
        {
            get { return signalPresent; }
            private set { signalPresent = value; }
        }

        [FileStream("Pad", AnalogueInputParameterId.Pad)]
        public LedSwitchAssignerControlViewModel Pad
        {
            get { return pad; }
            private set { pad = value; }
        }

        /// <summary>
        /// The property is named MicLineSelect but is tied to the "Mode" parameter id, and its
        /// ValueName string drives the mode switch in RealValVm and CurrentGain.
        /// </summary>
        [FileStream("Mode", AnalogueInputParameterId.Mode)]
        public EnumValueNameAssignerControlViewModel MicLineSelect
        {
            get { return micLineSelect; }
            private set { micLineSelect = value; }
        }

        [FileStream("ColourGroup", AnalogueInputParameterId.ColourGroup)]
        public ColourAssignerControlViewModel ColourGroup
        {
            get { return colourGroup; }
            private set { colourGroup = value; }
        }

        [FileStream("Mute", AnalogueInputParameterId.Mute)]
        public LedSwitchAssignerControlViewModel Mute
        {
            get { return mute; }
            private set { mute = value; }
        }

        [FileStream("LockOut", AnalogueInputParameterId.LockOut)]
        public LedSwitchAssignerControlViewModel LockOut
        {
            get { return lockOut; }
            private set { lockOut = value; }
        }

        [FileStream("SignalLevel", AnalogueInputParameterId.SignalLevel)]
        public MeterViewModel SignalLevel
        {
            get { return signalLevel; }
            private set { signalLevel = value; }
        }

        [FileStream("SignalClipFlag", AnalogueInputParameterId.SignalClipFlag)]
        public LedSwitchAssignerControlViewModel SignalClipFlag
        {
            get { return signalClipFlag; }
            private set { signalClipFlag = value; }
        }

        [AssignableComponent("Mic")]
        public StageBoxInputChannelMicVm StageBoxInputChannelMicViewModel
        {
            get { return stageBoxInputChannelMicViewModel; }
            private set { stageBoxInputChannelMicViewModel = value; }
        }

        [AssignableComponent("Line")]
        public StageBoxInputChannelLineVm StageBoxInputChannelLineViewModel
        {
            get { return stageBoxInputChannelLineViewModel; }
            private set { stageBoxInputChannelLineViewModel = value; }
        }

        /// <summary>
        /// Returns the inner RealValueViewModel value of the active mode's gain. The match is an
        /// exact, case-sensitive comparison of ValueName with the enum member names. A ValueName
        /// equal to AnalogueInputMode.Mic.ToString() picks the mic gain, and one equal to Line's
        /// picks the line gain. Null or any other string yields null, so callers must handle a null
        /// result.
        /// </summary>
        public UIFramework.RealValueViewModel RealValVm
        {
            get
            {
                if (MicLineSelect.ValueName == AnalogueInputMode.Mic.ToString())
                {
                    return StageBoxInputChannelMicViewModel.Gain.RealValueViewModel.Value;
                }
                else if (MicLineSelect.ValueName == AnalogueInputMode.Line.ToString())
                {
                    return StageBoxInputChannelLineViewModel.Gain.RealValueViewModel.Value;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// This uses the same mode selection as RealValVm but returns the gain control itself, and
        /// it is null whenever ValueName names neither Mic nor Line. Nothing is cached, so a change
        /// to MicLineSelect shows up on the next read.
        /// </summary>
        public UIFramework.Assigner.ISelectableRealValue CurrentGain
        {
            get
            {
                if (MicLineSelect.ValueName == AnalogueInputMode.Mic.ToString())
                {
                    return StageBoxInputChannelMicViewModel.Gain;
                }
                else if (MicLineSelect.ValueName == AnalogueInputMode.Line.ToString())
                {
                    return StageBoxInputChannelLineViewModel.Gain;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
