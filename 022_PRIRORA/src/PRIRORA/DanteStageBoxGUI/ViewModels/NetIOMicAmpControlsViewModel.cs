/*
 * Holds mute, mic, limiter, audition and lock controls, an ownership group, and a
 * gain-compensation group, all created as container children in the constructor. LoadInScope then
 * builds these controls by name in the assigner scope it is given. The ownership and
 * gain-compensation groups are built in scopes obtained from Extend with their own prefixes.
 * ClearSignalClips works on the two clip-flag switches, which this class offers through
 * IHasCompensationSignalClipFlags.
 */
using System.Collections.Generic;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
  public class NetIOMicAmpControlsViewModel : ContainerViewModel, ILoadsInAssignerScope, IHasCompensationSignalClipFlags
  {
    #region Constructors

    public NetIOMicAmpControlsViewModel()
    {
      this.AddChildren
      (
        Mute = new LedSwitchAssignerControlViewModel(),
        Mic = new LedSwitchAssignerControlViewModel(),
        Limiter = new LedSwitchAssignerControlViewModel(),
        LimiterActive = new LedAssignerControlViewModel(),
        Audition = new LedSwitchAssignerControlViewModel(),
        Lock = new LedSwitchAssignerControlViewModel(),
        // Ownership
        OwnershipName = new LabelDisplayViewModel(),
        LocalOwnershipAction = new LedSwitchAssignerControlViewModel(),
        LocalOwnershipState = new EnumAssignerControlViewModel<WelveZo.Ownership.OwnershipState>(),
        LocalOwnershipActionLabel = new OwnershipActionLabelViewModel(LocalOwnershipState),
        // Gain Compensation Controls
        GainCompRecalibrate = new LedSwitchAssignerControlViewModel(),
        UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
        CompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel(),
        GainCompOffsetIncrement = new LedSwitchAssignerControlViewModel(),
        GainCompOffsetDecrement = new LedSwitchAssignerControlViewModel(),
        GainCompensationPointLabel = new ValueDisplayStringViewModel(),
        GainCompensatingTrim = new LabelDisplayViewModel(),
        GainCompensationPoint = new RealAssignerControlViewModel(),
        GainCompensatingTrimLedStatus = new LedAssignerControlViewModel()
      );
    }
    #endregion

    #region Control Properties

    public LedSwitchAssignerControlViewModel Mute { get; private set; }
    public LedSwitchAssignerControlViewModel Mic { get; private set; }
    public LedSwitchAssignerControlViewModel Limiter { get; private set; }
    public LedAssignerControlViewModel LimiterActive { get; private set; }
    public LedSwitchAssignerControlViewModel Audition { get; private set; }
    public LedSwitchAssignerControlViewModel Lock { get; private set; }

    #endregion

    #region Ownership Control Properties

    public LabelDisplayViewModel OwnershipName { get; private set; }

    public LedSwitchAssignerControlViewModel LocalOwnershipAction { get; private set; }

    public EnumAssignerControlViewModel<WelveZo.Ownership.OwnershipState> LocalOwnershipState
    {
      get;
      private set;
    }

    /// <summary>
    /// This label has no entry in any LoadInScope dictionary; the only link it is given is
    /// LocalOwnershipState, at construction.
    /// </summary>
    public OwnershipActionLabelViewModel LocalOwnershipActionLabel { get; private set; }

    #endregion

    #region Gain Compensation Control Properties

    public LedSwitchAssignerControlViewModel GainCompRecalibrate { get; private set; }

    public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }

    public LedSwitchAssignerControlViewModel CompensatedSignalClipFlag { get; private set; }

    public LedSwitchAssignerControlViewModel GainCompOffsetIncrement { get; private set; }

    public LedSwitchAssignerControlViewModel GainCompOffsetDecrement { get; private set; }

    /// <summary>
    /// This is the display label for the compensation point, separate from the real-valued
    /// GainCompensationPoint control.
    /// </summary>
    public ValueDisplayStringViewModel GainCompensationPointLabel { get; private set; }

    public LabelDisplayViewModel GainCompensatingTrim { get; private set; }

    public LedAssignerControlViewModel GainCompensatingTrimLedStatus { get; private set; }

    public RealAssignerControlViewModel GainCompensationPoint { get; private set; }

    #endregion

    #region Implementation of ILoadsInAssignerScope

    public void LoadInScope(AssignerScope assignerScope)
    {
      // Each dictionary is keyed by control instance and maps it to its name, so adding the same
      // control twice would throw ArgumentException while the dictionary is being built.
      assignerScope.BuildAssignerControls
      (
        new Dictionary<IBuildsAssignerControl, string>
        {
          { Mute, "Mute" },
          { Mic, "Mic" },
          { Limiter, "Limiter" },
          { LimiterActive, "LimiterActive" },
          { Audition, "Audition" },
          { Lock, "Lock" }
        }
      );

      // The extended scope is made from the parent and is disposed by using as soon as the
      // ownership controls are built, before the gain-compensation scope is created.
      using(AssignerScope ownershipScope = assignerScope.Extend("Ownership."))
      {
        ownershipScope.BuildAssignerControls
        (
          new Dictionary<IBuildsAssignerControl, string>
          {
            { OwnershipName, "Name" },
            { LocalOwnershipAction, "LocalAction" },
            { LocalOwnershipState, "LocalState" }
          }
        );
      }

      using(AssignerScope gainCompScope = assignerScope.Extend("GainComp."))
      {
        // The label is built as "CompensationPoint", while the real-valued point is built as
        // "GainCompensationPoint", and the trim LED as "TrimLedStatus".
        gainCompScope.BuildAssignerControls
        (
          new Dictionary<IBuildsAssignerControl, string>
          {
            { GainCompRecalibrate, "Recalibrate" },
            { UncompensatedSignalClipFlag, "UncompensatedClip" },
            { CompensatedSignalClipFlag, "CompensatedClip" },
            { GainCompOffsetIncrement, "OffsetIncrement" },
            { GainCompOffsetDecrement, "OffsetDecrement" },
            { GainCompensationPointLabel, "CompensationPoint" },
            { GainCompensatingTrim, "CompensatingTrim" },
            { GainCompensationPoint, "GainCompensationPoint" },
            { GainCompensatingTrimLedStatus, "TrimLedStatus" }
          }
        );
      }
    }

    #endregion

    #region Utility Functions

    /// <summary>
    /// ClearSignalClips checks each clip flag on its own and calls SendOff only when that flag's
    /// LED is lit, so calling it with both flags off sends nothing.
    /// </summary>
    public void ClearSignalClips()
    {
      if(UncompensatedSignalClipFlag.BoolLedState)
      {
        UncompensatedSignalClipFlag.SendOff();
      }

      if(CompensatedSignalClipFlag.BoolLedState)
      {
        CompensatedSignalClipFlag.SendOff();
      }
    }

    #endregion
  }
}
