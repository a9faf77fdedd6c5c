using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  public class RealVcaMasterSlaveGenericGrouping : MasterSlaveGenericGrouping, IHasMasterLevelGroupLockout
  {
    private readonly MasterLevelGroupLockout masterLevelGroupLockout;
    /// <summary>
    /// Chooses whether the master's display value is added to the slave's shown value, or only to
    /// its undisplayed VCA value.
    /// </summary>
    private bool slaveShowsMasterOffsetMode;
    /// <summary>
    /// When set, adding or removing a master moves the ungrouped value by the master's value so
    /// that the slave's result stays level.
    /// </summary>
    private bool autoNullMasterAssignments;
    private bool disabledAsVcaMaster;

    /// <param name="realGenericFunction">function being grouped</param>
    /// <param name="slaveShowsMasterOffsetMode">If true, the master's display value is added to our display value.
    /// If false, our display value is not changed by the master.</param>
    /// <param name="masterLevelGroupLockout">masterLevelGroupLockout</param>
    public RealVcaMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction, bool slaveShowsMasterOffsetMode,
      MasterLevelGroupLockout masterLevelGroupLockout = null) :
      base(realGenericFunction, true, false)
    {
      disabledAsVcaMaster = false;
      this.masterLevelGroupLockout = masterLevelGroupLockout;
      this.slaveShowsMasterOffsetMode = slaveShowsMasterOffsetMode;
    }

    public bool AutoNullMasterAssignments
    {
      get { return autoNullMasterAssignments; }
      set { autoNullMasterAssignments = value; }
    }

    public void SetSlaveShowsMasterOffsetMode(bool slaveShowsMasterOffset, bool refreshDisplayValue = true)
    {
      slaveShowsMasterOffsetMode = slaveShowsMasterOffset;
      if (refreshDisplayValue)
      {
        // The shown value changes with the mode, so outputs are refreshed unless the caller will
        // do it later.
        GenericFunction.RefreshOutputs();
      }
    }

    /// <summary>If not null, then if the master is in an unsafe state any slave movement is effectively cancelled</summary>
    public MasterLevelGroupLockout MasterLevelGroupLockout
    {
      get { return masterLevelGroupLockout; }
    }

    public bool DisabledAsVcaMaster
    {
      get { return disabledAsVcaMaster; }
    }

    public void SetDisabledAsVcaMaster(bool disabledAsVcaMaster)
    {
      this.disabledAsVcaMaster = disabledAsVcaMaster;
      // Slaves read this flag in AddUndisplayedVcaOffset, so outputs are refreshed at once.
      GenericFunction.RefreshOutputs();
    }

    /// <param name="masterDisplayVal">Master's (gettable, so current) display value</param>
    /// <param name="masterDisplayValWhenGrouped">The master's display value when _this_ slave was grouped on it</param>
    /// <param name="desiredDisplayVal">What we want our value to look like, grouping-wise</param>
    /// <param name="respectLockout">If false, ignore any lockout of slave movement by individual masters, and return a <see cref="RealValueEventArgs"/> anyway</param>
    /// <returns>What my current value (*undisplayed*) should be in order to display as <paramref name="desiredDisplayVal"/>, or NULL if not possible.</returns>
    protected override ValueEventArgs GetUngroupedValue(
      ValueEventArgs masterDisplayVal, ValueEventArgs masterDisplayValWhenGrouped,
      ValueEventArgs desiredDisplayVal, bool respectLockout)
    {
      RealValueEventArgs masterFixed = (RealValueEventArgs) masterDisplayVal;
      RealValueEventArgs desired = (RealValueEventArgs) desiredDisplayVal;
      ValueEventArgs result;
      if (slaveShowsMasterOffsetMode)
      {
        if (respectLockout && masterLevelGroupLockout != null && masterLevelGroupLockout.MasterLevelBlocksSlaveMoves(masterFixed.RealValue))
        {
          result = null;
        }
        else
        {
          // Example: desired 3, master 5 gives ungrouped -2, which shows as 5 + (-2) = 3.
          result = new RealValueEventArgs(desired.RealValue - masterFixed.RealValue);
        }
      }
      else
      {
        // Outside offset mode the master does not change the shown value, so lockout has no effect
        // here either.
        result = desired;
      }

      return result;
    }

    /// <param name="masterDisplayVal">Master's (gettable, so current) display value</param>
    /// <param name="masterDisplayValWhenGrouped">The master's display value when _this_ slave was grouped on it</param>
    /// <param name="preGroupingVal">My pre-grouping value -- i.e. the value I would have now if I was not grouped</param>
    /// <returns>What my new value (i.e. display value after grouping) should be.</returns>
    protected override ValueEventArgs GetDisplayValue(ValueEventArgs masterDisplayVal,
      ValueEventArgs masterDisplayValWhenGrouped, ValueEventArgs preGroupingVal)
    {
      RealValueEventArgs masterFixed = (RealValueEventArgs) masterDisplayVal;
      RealValueEventArgs preGrouping = (RealValueEventArgs) preGroupingVal;
      ValueEventArgs result;

      // in offset mode the display value is the master's display value plus our own value
      if (slaveShowsMasterOffsetMode)
      {
        result = AddValues(masterFixed, preGrouping);
      }
      else
      {
        result = preGroupingVal;
      }

      return result;
    }

    private RealValueEventArgs AddValues(RealValueEventArgs first, RealValueEventArgs second)
    {
      return new RealValueEventArgs(second.RealValue + first.RealValue);
    }

    protected override ValueEventArgs AddUndisplayedVcaOffset(GenericFunction masterGenericFunction, ValueEventArgs displayVal)
    {
      RealValueEventArgs masterVal = (RealValueEventArgs) displayVal;
      ValueEventArgs result;
      RealVcaMasterSlaveGenericGrouping masterGrouping = masterGenericFunction.GenericGrouping as RealVcaMasterSlaveGenericGrouping;
      if (!(masterGrouping != null && masterGrouping.DisabledAsVcaMaster))
      {
        if (slaveShowsMasterOffsetMode)
        {
          // offset already applied to the display value
          result = displayVal;
        }
        else
        {
          RealValueEventArgs masterDisplay = (RealValueEventArgs) masterGenericFunction.CurrentDisplayValue;
          // The master's offset is not shown, so it is added here, out of sight.
          result = AddValues(masterDisplay, masterVal);
        }
      }
      else if (slaveShowsMasterOffsetMode)
      {
        // master bypassed as a VCA master: take its offset back out
        RealValueEventArgs masterUngrouped = (RealValueEventArgs) masterGenericFunction.CurrentUngroupedValue;
        // In offset mode the master's ungrouped value is already shown, so it is subtracted to
        // remove the disabled master's effect.
        result = AddValues(new RealValueEventArgs(masterUngrouped.RealValue * -1), masterVal);
      }
      else
      {
        result = masterVal;
      }

      return result;
    }

    protected override ValueEventArgs SlaveUngroupedValueRequiredByGroupChange(GroupingAction action, ValueEventArgs masterVal, ValueEventArgs slaveUngroupedVal)
    {
      ValueEventArgs result;
      if (!AutoNullMasterAssignments)
      {
        result = null;
      }
      else
      {
        RealValueEventArgs master = (RealValueEventArgs) masterVal;
        RealValueEventArgs slaveUngrouped = (RealValueEventArgs) slaveUngroupedVal;
        // Example with master 5: on add the slave goes from 1 to 1 - 5 = -4; on remove from -4 to
        // -4 + 5 = 1.
        double masterOffset = action == GroupingAction.Add ? master.RealValue : -master.RealValue;
        result = new RealValueEventArgs(slaveUngrouped.RealValue - masterOffset);
      }

      return result;
    }
  }
}
