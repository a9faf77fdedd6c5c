/*
 * Mic-mode counterpart of the line section: besides a gain label and a selectable gain value tied
 * to the owning channel's clip flags, it carries a phantom power switch. All three are created and
 * registered as children in the constructor, and their private setters keep them fixed for the
 * object's lifetime.
 */
using SB_16_12.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    [ScopeNamePrefix("Mic.")]
    public class CompensatedAnalogueInputChannelMicViewModel : ContainerViewModel, IChannelGainVm, IHasPhantomPower
    {
        #region Fields

        ISelectableRealValue _gain;
        LedSwitchAssignerControlViewModel _phantomPower;
        ValueDisplayStringViewModel _gainLabel;

        #endregion //Fields

        #region Constructors

        public CompensatedAnalogueInputChannelMicViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // As in the line section, the as only restores the concrete gain type lost by
            // assigning through the ISelectableRealValue property, so it cannot produce null.
            AddChildren(PhantomPower = new LedSwitchAssignerControlViewModel(),
                        GainLabel = new ValueDisplayStringViewModel(),
                        (Gain = new CompensatedMicGainValueViewModel(signalClipFlags)) as CompensatedMicGainValueViewModel);
        }
        #endregion //Constructors

        #region Components

        /// <summary>
        /// Gain is exposed as an assignable component rather than as a single control, with the
        /// component name taken from the property name.
        /// </summary>
        [AssignableComponent(nameof(Gain))]
        public ISelectableRealValue Gain
        {
            get { return _gain; }
            private set { _gain = value; }
        }

        [CompensatedAnalogueInputControl(nameof(GainLabel), CompensatedAnalogueInputParameterId.normMicGainLabel)]
        public ValueDisplayStringViewModel GainLabel
        {
            get { return _gainLabel; }
            private set { _gainLabel = value; }
        }

        [CompensatedAnalogueInputControl(nameof(PhantomPower), CompensatedAnalogueInputParameterId.Phase)]
        public LedSwitchAssignerControlViewModel PhantomPower
        {
            get { return _phantomPower; }
            private set { _phantomPower = value; }
        }
        #endregion //Components
    }
}
