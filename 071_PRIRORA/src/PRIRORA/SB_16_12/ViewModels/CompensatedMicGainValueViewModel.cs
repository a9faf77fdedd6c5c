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
    /// Mic counterpart of the line gain view model: holds the compensation point for mic gain and
    /// the resulting trim.
    /// </summary>
    public class CompensatedMicGainValueViewModel : ContainerViewModel,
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
        /// Returns the compensation point, so the secondary value and CompensationGainPoint are one
        /// control.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel
        {
            get { return CompensationGainPoint; }
        }

        [CompensatedAnalogueInputControl("Value", CompensatedAnalogueInputParameterId.Gain)]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }

        #endregion


        #region IHasGainCompensation

        /// <summary>
        /// the operating level flags for a location.
        /// </summary>
        public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }

        /// <summary>
        /// the Mic compensation gain point
        /// </summary>
        [CompensatedAnalogueInputControl("MicGainCompensationPoint", CompensatedAnalogueInputParameterId.CompensatedGain)]
        public RealAssignerControlViewModel CompensationGainPoint { get; private set; }

        /// <summary>
        /// Mic group gain plus the compensation leveling, which is 0 unless
        /// the focused channel is the selected group.
        /// </summary>
        [CompensatedAnalogueInputControl("MicGainCompensatingTrim", CompensatedAnalogueInputParameterId.CompensatingTrimGain)]
        public LabelDisplayViewModel CompensatingTrim { get; private set; }

        #endregion


        /// <summary>
        /// The clip flags object is supplied by the owner and must not be null.
        /// </summary>
        public CompensatedMicGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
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
                // Clears the mutual reference with the clip flags on explicit disposal; the
                // finally block makes sure children are still disposed.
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
