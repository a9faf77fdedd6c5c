/*
 * Groups the controls for one line-gain setting: a select switch, the gain value, a compensation
 * point with nudge switches, a recalibrate switch, a trim display and a trim LED. The constructor
 * creates all eight controls and hands them to AddChildren. Attributes on each property bind it to
 * a name and an analogue-input parameter id. The clip-flag source passed in is kept until Dispose
 * clears it.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DanteStageBox;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
  public class LineGainValueViewModel : ContainerViewModel, ISelectableRealValue, IHasGainCompensation,
                                        IHasGainCompensationCalibration
  {
    #region Constructors

    /// <summary>
    /// The constructor stores signalClipFlags as given, with no null check; a
    /// NetIOMicAmpControlsViewModel fits here because it implements
    /// IHasCompensationSignalClipFlags.
    /// </summary>
    public LineGainValueViewModel(IHasCompensationSignalClipFlags signalClipFlags)
    {
      SignalClipFlags = signalClipFlags;

      // Each property is assigned inside the argument list, so the instance a property returns is
      // the same one added as a child.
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
    /// This returns the CompensationGainPoint instance itself, so the secondary value and the
    /// compensation point are one control, not two.
    /// </summary>
    public RealAssignerControlViewModel SecondaryRealValueViewModel => CompensationGainPoint;

    [AssignableAnalogueInputControl("Value", AnalogueInputParameterId.LineGain)]
    public RealAssignerControlViewModel RealValueViewModel { get; private set; }

    public IHasCompensationSignalClipFlags SignalClipFlags { get; private set; }

    /// <summary>
    /// Both nudge switches are tied to the compensation-point parameter id, each with its own
    /// suffix, rather than to LineGain.
    /// </summary>
    [AssignableControl("NudgeDecrement", AnalogueInputParameterId.LineGainCompensationPoint, ".NudgeDecrement")]
    public LedSwitchAssignerControlViewModel NudgeDecrement { get; private set; }

    [AssignableControl("NudgeIncrement", AnalogueInputParameterId.LineGainCompensationPoint, ".NudgeIncrement")]
    public LedSwitchAssignerControlViewModel NudgeIncrement { get; private set; }

    /// <summary>
    /// The trim LED shares the compensating-trim parameter id with CompensatingTrim and is told
    /// apart by the ".LedStatus" suffix.
    /// </summary>
    [AssignableControl("TrimLedStatus", AnalogueInputParameterId.LineGainCompensatingTrim, ".LedStatus")]
    public LedAssignerControlViewModel TrimLedStatus { get; private set; }

    #region Overrides

    protected override void Dispose(bool disposing)
    {
      try
      {
        // Only a managed dispose drops the clip-flag reference; base.Dispose sits in finally, so
        // it runs whether or not disposing is true.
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

    [AssignableAnalogueInputControl("LineGainCompensationPoint", AnalogueInputParameterId.LineGainCompensationPoint)]
    public RealAssignerControlViewModel CompensationGainPoint { get; private set; }

    [AssignableAnalogueInputControl("ResetLineGainCompensation", AnalogueInputParameterId.ResetLineGainCompensation)]
    public LedSwitchAssignerControlViewModel CompensationGainReCal { get; private set; }

    [AssignableAnalogueInputControl("LineGainCompensatingTrim", AnalogueInputParameterId.LineGainCompensatingTrim)]
    public LabelDisplayViewModel CompensatingTrim { get; private set; }

    #endregion
  }
}
