/*
 * Line-mode gain section of a compensated analogue input channel: a gain label and a selectable
 * gain value, the latter built around the clip-flag source handed in by the owning channel. Both
 * are registered as children at construction, and their private setters keep them from being
 * replaced.
 */
using SB_16_12.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    [ScopeNamePrefix("Line.")]
    public class CompensatedAnalogueInputChannelLineViewModel : ContainerViewModel, IChannelGainVm
    {
        #region Fields

        ValueDisplayStringViewModel _gainLabel;
        ISelectableRealValue _gain;

        #endregion //Fields

        #region Constructors

        public CompensatedAnalogueInputChannelLineViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
           // The assignment expression has the property's interface type, so the as restores the
           // concrete class for AddChildren; it never yields null because the object was just
           // created as that class.
           AddChildren(GainLabel = new ValueDisplayStringViewModel(),
                        (Gain = new CompensatedLineGainValueViewModel(signalClipFlags)) as CompensatedLineGainValueViewModel);
        }
        #endregion //Constructors

        #region Components

        [CompensatedAnalogueInputControl(nameof(GainLabel), CompensatedAnalogueInputParameterId.normGainLabel)]
        public ValueDisplayStringViewModel GainLabel
        {
            get { return _gainLabel; }
            private set { _gainLabel = value; }
        }

        [AssignableComponent(nameof(Gain))]
        public ISelectableRealValue Gain
        {
            get { return _gain; }
            private set { _gain = value; }
        }
        #endregion //Components

    }
}
