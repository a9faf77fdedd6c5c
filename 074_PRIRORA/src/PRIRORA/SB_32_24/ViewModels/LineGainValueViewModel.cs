/*
 * Holds the line gain controls of an analogue input: a select switch, the fixed gain value, and a
 * compensation group. That group has a compensation point, a reset switch, nudge down and up
 * switches, a trim LED and a trim readout. All eight controls are created as children in the
 * constructor. The clip-flag source passed in is only kept as a reference and is released on
 * dispose. SecondaryRealValueViewModel exposes the compensation point under a second name rather
 * than as a further control.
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

    public class LineGainValueViewModel : ContainerViewModel,
                                          ISelectableRealValue,
                                          INotifyPropertyChanged,
                                          IHasGainCompensation,
                                          IHasGainCompensationCalibration
    {
        public LineGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // signalClipFlags must be non-null, and this is checked before it is stored or any
            // child is created.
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
        /// This returns the very instance held in CompensationGainPoint, so anything bound through
        /// either name sees the same control.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel => CompensationGainPoint;

        [AnalogueInputControl("Value", AnalogueInputParameterId.FixedGain)]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }

        public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }

        /// <summary>
        /// Both nudge switches target CompensatedPreamp and are told apart only by their suffixes.
        /// </summary>
        [AssignableControl(nameof(NudgeDecrement), AnalogueInputParameterId.CompensatedPreamp, ".NudgeDecrement")]
        public LedSwitchAssignerControlViewModel NudgeDecrement { get; private set; }

        [AssignableControl(nameof(NudgeIncrement), AnalogueInputParameterId.CompensatedPreamp, ".NudgeIncrement")]
        public LedSwitchAssignerControlViewModel NudgeIncrement { get; private set; }

        /// <summary>
        /// The LED and the CompensatingTrim label both bind to CompensatingTrimPreamp; only the LED
        /// carries the .LedStatus suffix.
        /// </summary>
        [AssignableControl(nameof(TrimLedStatus), AnalogueInputParameterId.CompensatingTrimPreamp, ".LedStatus")]
        public LedAssignerControlViewModel TrimLedStatus { get; private set; }

        [AnalogueInputControl("LineGainCompensationPoint", AnalogueInputParameterId.CompensatedPreamp)]
        public RealAssignerControlViewModel CompensationGainPoint { get; private set; }

        [AnalogueInputControl("ResetLineGainCompensation", AnalogueInputParameterId.ResetPreampCompensation)]
        public LedSwitchAssignerControlViewModel CompensationGainReCal { get; private set; }

        [AnalogueInputControl("LineGainCompensatingTrim", AnalogueInputParameterId.CompensatingTrimPreamp)]
        public LabelDisplayViewModel CompensatingTrim { get; private set; }

        //-------------------------------------------------------------------//
        protected override void Dispose(bool disposing)
        {
            // Only the reference to the clip-flag source is dropped, and only when disposing is
            // true; it is set to null, not disposed. The finally block makes base.Dispose run
            // regardless of what happens in the try.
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
