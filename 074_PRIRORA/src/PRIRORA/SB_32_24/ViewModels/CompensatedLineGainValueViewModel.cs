/*
 * Models the line-mode gain of a compensated input: a select LED, the fixed gain value, the
 * compensation gain point and a compensating-trim label, all created and registered as children in
 * the constructor. It also keeps a reference to the clip-flag source passed in; that source is not
 * registered as a child and is dropped on dispose. SecondaryRealValueViewModel is a second name
 * for the compensation gain point.
 */
namespace PRIRORA.SB_32_24.ViewModels
{
    using System.Diagnostics.CodeAnalysis;
    using global::SB_32_24.ViewModels;
    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.UIFramework.Assigner.Annotations;
    using PRIRORA.UtilsLib;
    using Controls = PRIRORA.TempestDante.IODevice.ViewModels;
    using ControlsInterfaces = TempestDante.IODevice.ViewModels.Interfaces;

    public class CompensatedLineGainValueViewModel : ContainerViewModel, ISelectableRealValue, ControlsInterfaces.IHasGainCompensation
    {
        private LedSwitchAssignerControlViewModel selectViewModel;

        private RealAssignerControlViewModel value_;

        private ControlsInterfaces.IHasCompensationSignalClipFlags signalClipFlags;
        private RealAssignerControlViewModel compensationGainPoint;
        private LabelDisplayViewModel compensatingTrim;

        public CompensatedLineGainValueViewModel(ControlsInterfaces.IHasCompensationSignalClipFlags signalClipFlags)
        {
            // A null clip-flag source fails this assertion; the class then stores the reference
            // without rechecking it.
            PriroraAssert.Assert(signalClipFlags != null);

            this.SignalClipFlags = signalClipFlags;
            this.AddChildren(
                this.SelectViewModel = new LedSwitchAssignerControlViewModel(),
                this.RealValueViewModel = new RealAssignerControlViewModel(),
                this.CompensationGainPoint = new RealAssignerControlViewModel(),
                this.CompensatingTrim = new LabelDisplayViewModel());
        }

        /// <summary>
        /// Tagged with a null parameter id, unlike the value controls below.
        /// </summary>
        [AssignableControl("Select", null)]
        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get => this.selectViewModel;
            private set => this.selectViewModel = value;
        }

        /// <summary>
        /// Returns the same instance as CompensationGainPoint rather than a separate control.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel => this.CompensationGainPoint;

        /// <summary>
        /// Line mode tags its value with FixedGain, where the mic counterpart uses Gain.
        /// </summary>
        [CompensatedAnalogueInputControl("Value", CompensatedAnalogueInputParameterId.FixedGain)]
        public RealAssignerControlViewModel RealValueViewModel
        {
            get => this.value_;
            private set => this.value_ = value;
        }

        public ControlsInterfaces.IHasCompensationSignalClipFlags SignalClipFlags
        {
            get => this.signalClipFlags;
            private set => this.signalClipFlags = value;
        }

        [CompensatedAnalogueInputControl("LineGainCompensationPoint", CompensatedAnalogueInputParameterId.CompensatedPreamp)]
        public RealAssignerControlViewModel CompensationGainPoint
        {
            get => this.compensationGainPoint;

            private set => this.compensationGainPoint = value;
        }

        [CompensatedAnalogueInputControl("LineGainCompensatingTrim", CompensatedAnalogueInputParameterId.CompensatedFixedPreamp)]
        public LabelDisplayViewModel CompensatingTrim
        {
            get => this.compensatingTrim;

            private set => this.compensatingTrim = value;
        }
        
        protected override void Dispose(bool disposing)
        {
            try
            {           
                // Only an explicit dispose clears the reference; base.Dispose sits in finally so
                // it runs even if clearing throws.
                if (disposing)
                {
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
