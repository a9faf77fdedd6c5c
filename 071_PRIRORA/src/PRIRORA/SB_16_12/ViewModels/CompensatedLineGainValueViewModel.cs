#region

using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using SB_16_12.ViewModels;

#endregion

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Defines the Compensation point for the FIXED line gain mode and the 
    /// resultant trim level.
    /// </summary>
    public class CompensatedLineGainValueViewModel : ContainerViewModel,
        ISelectableRealValue,
        IHasGainCompensation
    {
        #region ISelectableRealValue

        /// <summary>
        /// Enables local gain control for its associated channel
        /// </summary>
        [AssignableControl("Select")]
        public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }

        /// <summary>
        /// The secondary value is the compensation point itself, so both names refer to the same
        /// control instance.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel
        {
            get { return CompensationGainPoint; }
        }

        [CompensatedAnalogueInputControl("Value", CompensatedAnalogueInputParameterId.TrimGain)]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }

        #endregion


        #region IHasGainCompensation

        /// <summary>
        /// the operating level flags for a location.
        /// </summary>
        public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }

        /// <summary>
        /// the Line compensation gain point
        /// </summary>
        [CompensatedAnalogueInputControl("LineGainCompensationPoint", CompensatedAnalogueInputParameterId.CompensatedTrimGain)]
        public RealAssignerControlViewModel CompensationGainPoint { get; private set; }

        /// <summary>
        /// the Line group gain plus the compensation leveling, which is 0 unless
        /// the focused channel is the selected group
        /// </summary>
        [CompensatedAnalogueInputControl("LineGainCompensatingTrim", CompensatedAnalogueInputParameterId.CompensatingPhantomPower)]
        public LabelDisplayViewModel CompensatingTrim { get; private set; }

        #endregion


        /// <summary>
        /// The clip flags object is held, not created here, and must not be null.
        /// </summary>
        public CompensatedLineGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            PriroraAssert.Assert(signalClipFlags != null);
            this.SignalClipFlags = signalClipFlags;

            this.AddChildren(
                this.SelectViewModel = new LedSwitchAssignerControlViewModel(),
                this.RealValueViewModel = new RealAssignerControlViewModel(),
                this.CompensationGainPoint = new RealAssignerControlViewModel(),
                this.CompensatingTrim = new LabelDisplayViewModel());
        }


        /// <summary>
        /// Unhooks event handlers and disposes of its children.
        /// Called by <see cref="ViewModel.Dispose()"/>
        /// </summary>
        /// <param name="disposing"><c>true</c> when being explicitly disposed; otherwise false</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The flags object refers back to this view model, so the reference is dropped on
                // explicit disposal to break the cycle; base disposal runs even if this throws.
                if (disposing)
                {
                    // Mutual ref
                    this.SignalClipFlags = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
