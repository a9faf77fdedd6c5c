using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using SB_16_12.ViewModels;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Creates the line-stage gain viewmodel.
    /// </summary>
    public class LineGainValueViewModel : ContainerViewModel, ISelectableRealValue, IHasGainCompensation, IHasGainCompensationCalibration
    {
        /// <summary>
        /// Mix select - not used or referenced.
        /// </summary>
        [AssignableControl("Select")] public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }

        /// <summary>
        /// Real-world value for the secondary control, the line-stage gain, that's
        /// the compensation point.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel => CompensationGainPoint;

        /// <summary>
        /// Real-world value for the primary control, the line-stage gain.
        /// </summary>
        [AnalogueInputControl("Value", AnalogueInputParameterId.CompensatedGain)]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }

        /// <summary>
        /// Monitors clip and limit information for the line-stage gain.
        /// </summary>
        public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }

        /// <summary>
        /// Assignable nudge decrement control for fine adjustment.
        /// </summary>
        [AssignableControl("NudgeDecrement", AnalogueInputParameterId.CompensatedPhantomPower, ".NudgeDecrement")]
        public LedSwitchAssignerControlViewModel NudgeDecrement { get; private set; }

        /// <summary>
        /// Assignable nudge increment control for fine adjustment.
        /// </summary>
        [AssignableControl("NudgeIncrement", AnalogueInputParameterId.CompensatedPhantomPower, ".NudgeIncrement")]
        public LedSwitchAssignerControlViewModel NudgeIncrement { get; private set; }

        /// <summary>
        /// Assignable LED that shows the current trim status.
        /// </summary>
        [AssignableControl("TrimLedStatus", AnalogueInputParameterId.CompensatedCompensatingTrimGain, ".LedStatus")]
        public LedAssignerControlViewModel TrimLedStatus { get; private set; }

        /// <summary>
        /// Assignable control that shows the compensation gain point.
        /// </summary>
        [AnalogueInputControl("LineGainCompensationPoint", AnalogueInputParameterId.CompensatedPhantomPower)]
        public RealAssignerControlViewModel CompensationGainPoint { get; private set; }

        /// <summary>
        /// Assignable controls that shows the compensation recalibration status.
        /// </summary>
        [AnalogueInputControl("ResetLineGainCompensation", AnalogueInputParameterId.CompensatedResetGainCompensation)]
        public LedSwitchAssignerControlViewModel CompensationGainReCal { get; private set; }

        /// <summary>
        /// Assignable control for showing the user-facing trim.
        /// </summary>
        [AnalogueInputControl("LineGainCompensatingTrim", AnalogueInputParameterId.CompensatedCompensatingTrimGain)]
        public LabelDisplayViewModel CompensatingTrim { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LineGainValueViewModel"/> class.
        /// </summary>
        /// <param name="signalClipFlags">The signal clip flags for the given line-stage gain control.</param>
        public LineGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // The flags are kept for the life of the view model and read through SignalClipFlags,
            // so a null here would only surface later when clip or limit state is queried.
            PriroraAssert.Assert(signalClipFlags != null);

            SignalClipFlags = signalClipFlags;
            // Every assignable control is created and registered as a child in one step; a control
            // left out of this array is never attached to the container and so takes no part in
            // the tree the base class manages.
            AddChildren(
                new ViewModel[]
                {
                    SelectViewModel = new LedSwitchAssignerControlViewModel(),
                    RealValueViewModel = new RealAssignerControlViewModel(),
                    CompensationGainPoint = new RealAssignerControlViewModel(),
                    CompensationGainReCal = new LedSwitchAssignerControlViewModel(),
                    NudgeDecrement = new LedSwitchAssignerControlViewModel(),
                    NudgeIncrement = new LedSwitchAssignerControlViewModel(),
                    TrimLedStatus = new LedAssignerControlViewModel(),
                    CompensatingTrim = new LabelDisplayViewModel()
                });
        }

        /// <summary>
        /// Called during workbench disposal, this nulls the stored signal clip flags for this
        /// view model.
        /// </summary>
        /// <param name="disposing">True if the object is currently disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // The try/finally makes sure the base class always disposes the children, even if
            // clearing the flags throws.
            try
            {
                if (disposing)
                {
                    // Only the reference is dropped; the flags object is passed in from outside
                    // and is not disposed here.
                    SignalClipFlags = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
