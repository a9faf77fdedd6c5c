/*
 * Holds the mic-gain side of a compensated input channel: a select switch, the gain value, the
 * compensation gain point and a read-only compensating trim. Each of these is bound by its
 * attribute to a mic parameter of the channel. The clip-flag source handed in at construction is
 * kept and released on dispose.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DanteStageBox;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public class CompensatedMicGainValueViewModel : ContainerViewModel, ISelectableRealValue, IHasGainCompensation
    {
        public CompensatedMicGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            SignalClipFlags = signalClipFlags;
            AddChildren(SelectViewModel = new LedSwitchAssignerControlViewModel(),
            RealValueViewModel = new RealAssignerControlViewModel(),
            CompensationGainPoint = new RealAssignerControlViewModel(),
            CompensatingTrim = new LabelDisplayViewModel());
        }

        [AssignableControl("Select")] public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }

        /// <summary>
        /// Exposes the compensation gain point under the secondary-value name; both names return
        /// the same child.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel => CompensationGainPoint;

        [AssignableCompensatedAudioInputChannelControl("Value",CompensatedAudioInputChannelParameterId.MicGain)] public RealAssignerControlViewModel RealValueViewModel { get; private set; }

        /// <summary>
        /// Set once by the constructor and cleared to null by Dispose. Unlike the controls, it is
        /// not passed to AddChildren.
        /// </summary>
        public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("MicGainCompensationPoint", CompensatedAudioInputChannelParameterId.MicGainCompensationPoint)] public RealAssignerControlViewModel CompensationGainPoint { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("MicGainCompensatingTrim",CompensatedAudioInputChannelParameterId.MicGainCompensatingTrim)] public LabelDisplayViewModel CompensatingTrim { get; private set; }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Only the reference is dropped; this method does not dispose the clip-flag
                    // object itself.
                    this.SignalClipFlags = (IHasCompensationSignalClipFlags)null;
                }
            }
            finally
            {
                // Placed in finally, so base disposal still runs even if the clearing step throws.
                base.Dispose(disposing);
            }
        }
    }
}
