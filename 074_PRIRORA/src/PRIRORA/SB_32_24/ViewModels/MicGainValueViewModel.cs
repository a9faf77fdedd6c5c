/*
 * Holds the mic gain controls of an analogue input. These are a select switch, the gain value, and
 * a compensation group with a compensation point, reset switch, nudge switches, trim LED and trim
 * readout. The constructor creates all eight controls as children and keeps the clip-flag source
 * only as a reference, which is cleared on dispose. The structure matches the line gain view model
 * but binds to the gain parameters instead of the preamp ones.
 */
namespace PRIRORA.SB_32_24.ViewModels
{
    using System.ComponentModel;
    using global::SB_32_24.ViewModels;
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;
    using TempestDante.IODevice.ViewModels;
    using TempestDante.IODevice.ViewModels.Interfaces;
    using UtilsLib;

    public class MicGainValueViewModel : ContainerViewModel,
                                         ISelectableRealValue,
                                         INotifyPropertyChanged,
                                         IHasGainCompensation,
                                         IHasGainCompensationCalibration
    {
        public MicGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // A null clip-flag source fails this check before anything is stored or created.
            PriroraAssert.Assert(signalClipFlags != null);
            SignalClipFlags = signalClipFlags;

            AddChildren(SelectViewModel = new LedSwitchAssignerControlViewModel(),
                        RealValueViewModel = new RealAssignerControlViewModel(),
                        CompensationGainPoint = new RealAssignerControlViewModel(),
                        CompensationGainReCal = new LedSwitchAssignerControlViewModel(),
                        NudgeDecrement = new LedSwitchAssignerControlViewModel(),
                        NudgeIncrement = new LedSwitchAssignerControlViewModel(),
                        TrimLedStatus = new LedAssignerControlViewModel(),
                        CompensatingTrim = new LabelDisplayViewModel());
        }

        //-------------------------------------------------------------------//
        [AssignableControl("Select")]
        public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }

        /// <summary>
        /// This aliases CompensationGainPoint rather than holding a separate control, so both names
        /// reach one instance.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel => CompensationGainPoint;

        [AnalogueInputControl("Value", AnalogueInputParameterId.Gain)]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }

        public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }

        /// <summary>
        /// Decrement and increment share the CompensatedGain parameter and differ only in their
        /// suffix strings.
        /// </summary>
        [AssignableControl(nameof(NudgeDecrement), AnalogueInputParameterId.CompensatedGain, ".NudgeDecrement")]
        public LedSwitchAssignerControlViewModel NudgeDecrement { get; private set; }

        [AssignableControl(nameof(NudgeIncrement), AnalogueInputParameterId.CompensatedGain, ".NudgeIncrement")]
        public LedSwitchAssignerControlViewModel NudgeIncrement { get; private set; }

        /// <summary>
        /// This LED and CompensatingTrim further down are both bound to CompensatingTrimGain; the
        /// LED adds the .LedStatus suffix.
        /// </summary>
        [AssignableControl(nameof(TrimLedStatus), AnalogueInputParameterId.CompensatingTrimGain, ".LedStatus")]
        public LedAssignerControlViewModel TrimLedStatus { get; private set; }

        [AnalogueInputControl("ResetMicGainCompensation", AnalogueInputParameterId.ResetGainCompensation)]
        public LedSwitchAssignerControlViewModel CompensationGainReCal { get; private set; }

        [AnalogueInputControl("MicGainCompensationPoint", AnalogueInputParameterId.CompensatedGain)]
        public RealAssignerControlViewModel CompensationGainPoint { get; private set; }

        [AnalogueInputControl("MicGainCompensatingTrim", AnalogueInputParameterId.CompensatingTrimGain)]
        public LabelDisplayViewModel CompensatingTrim { get; private set; }

        //-------------------------------------------------------------------//
        protected override void Dispose(bool disposing)
        {
            // When disposing, the only thing released is the clip-flag reference, and it is nulled
            // rather than disposed. The finally block guarantees that base.Dispose still runs.
            try
            {
                if (disposing)
                    SignalClipFlags = null;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
