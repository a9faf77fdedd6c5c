/*
 * Holds the controls for one mic-gain setting: a select switch, the gain value, a compensation
 * point with nudge switches, a reset switch, a trim display and a trim LED. The constructor
 * creates all eight controls as container children. Each property's attribute ties it to a name
 * and an analogue-input parameter id from the MicGain family. The clip-flag source given at
 * construction is held until Dispose releases it.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DanteStageBox;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
  public class MicGainValueViewModel : ContainerViewModel, ISelectableRealValue, IHasGainCompensation,
                                       IHasGainCompensationCalibration
  {
    #region Constructors

    /// <summary>
    /// The clip-flag source is kept exactly as passed; a null argument is accepted and stored.
    /// </summary>
    public MicGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
    {
      SignalClipFlags = signalClipFlags;

      // The properties are set inside the AddChildren call, so each child and its property are the
      // same object.
      this.AddChildren
      (
        SelectViewModel = new LedSwitchAssignerControlViewModel(),
        RealValueViewModel = new RealAssignerControlViewModel(),
        CompensationGainPoint = new RealAssignerControlViewModel(),
        CompensationGainReCal = new LedSwitchAssignerControlViewModel(),
        NudgeDecrement = new LedSwitchAssignerControlViewModel(),
        NudgeIncrement = new LedSwitchAssignerControlViewModel(),
        TrimLedStatus = new LedAssignerControlViewModel(),
        CompensatingTrim = new LabelDisplayViewModel()
      );
    }

    #endregion

    [AssignableControl("Select")]
    public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }

    /// <summary>
    /// This property is an alias: it hands back CompensationGainPoint rather than a separate
    /// control.
    /// </summary>
    public RealAssignerControlViewModel SecondaryRealValueViewModel => CompensationGainPoint;

    [AssignableAnalogueInputControl("Value", AnalogueInputParameterId.MicGain)]
    public RealAssignerControlViewModel RealValueViewModel { get; private set; }

    public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }

    /// <summary>
    /// The nudge switches carry MicGainCompensationPoint, not MicGain, with a suffix naming the
    /// direction.
    /// </summary>
    [AssignableControl("NudgeDecrement", AnalogueInputParameterId.MicGainCompensationPoint, ".NudgeDecrement")]
    public LedSwitchAssignerControlViewModel NudgeDecrement { get; private set; }

    [AssignableControl("NudgeIncrement", AnalogueInputParameterId.MicGainCompensationPoint, ".NudgeIncrement")]
    public LedSwitchAssignerControlViewModel NudgeIncrement { get; private set; }

    /// <summary>
    /// The trim LED uses the same parameter id as CompensatingTrim, distinguished only by the
    /// ".LedStatus" suffix.
    /// </summary>
    [AssignableControl("TrimLedStatus", AnalogueInputParameterId.MicGainCompensatingTrim, ".LedStatus")]
    public LedAssignerControlViewModel TrimLedStatus { get; private set; }

    #region Overrides

    protected override void Dispose(bool disposing)
    {
      try
      {
        // The clip-flag reference is cleared only on a managed dispose, and base.Dispose still
        // runs from finally in both cases.
        if(disposing)
        {
          SignalClipFlags = null;
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    #endregion Overrides

    #region Addin Controls

    [AssignableAnalogueInputControl("ResetMicGainCompensation", AnalogueInputParameterId.ResetMicGainCompensation)]
    public LedSwitchAssignerControlViewModel CompensationGainReCal { get; private set; }

    [AssignableAnalogueInputControl("MicGainCompensationPoint", AnalogueInputParameterId.MicGainCompensationPoint)]
    public RealAssignerControlViewModel CompensationGainPoint { get; private set; }

    [AssignableAnalogueInputControl("MicGainCompensatingTrim", AnalogueInputParameterId.MicGainCompensatingTrim)]
    public LabelDisplayViewModel CompensatingTrim { get; private set; }

    #endregion
  }
}
