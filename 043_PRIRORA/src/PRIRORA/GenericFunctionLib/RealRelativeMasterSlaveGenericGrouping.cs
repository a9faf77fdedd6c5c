using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  /// Common code for relative master/slave groupings of real values, where the grouping is
  /// calculated by <see cref="ApplyRelativeGrouping"/> and reversed by <see cref="RemoveRelativeGrouping"/>.</summary>
  public abstract class RealRelativeMasterSlaveGenericGrouping : MasterSlaveGenericGrouping, IHasMasterLevelGroupLockout
  {
    private readonly MasterLevelGroupLockout masterLevelGroupLockout;

    /// Per-dimension grouping - must be symmetrical and inverse to <see cref="RemoveRelativeGrouping"/>.
    /// <param name="ungroupedSlave">The ungrouped slave value</param>
    /// <param name="currentMaster">The current value of the master</param>
    /// <param name="masterWhenGrouped">The master's value when grouped</param>
    /// <returns>The grouped slave value</returns>
    protected abstract double ApplyRelativeGrouping(double ungroupedSlave, double currentMaster, double masterWhenGrouped);

    /// Symmetrical opposite to <see cref="ApplyRelativeGrouping"/>
    /// <param name="groupedSlave">The grouped slave display value</param>
    /// <param name="currentMaster">The current value of the master</param>
    /// <param name="masterWhenGrouped">The master's value when grouped</param>
    /// <returns>The ungrouped slave value</returns>
    protected abstract double RemoveRelativeGrouping(double groupedSlave, double currentMaster, double masterWhenGrouped);

    /// <param name="realGenericFunction">function being grouped.</param>
    /// <param name="masterLevelGroupLockout">Optional - an object that is asked whether the master level blocks slave moves - set null to ignore.</param>
    protected RealRelativeMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction, MasterLevelGroupLockout masterLevelGroupLockout) :
      base(realGenericFunction, true, false)
    {
      this.masterLevelGroupLockout = masterLevelGroupLockout;
    }

    /// <summary>If not null, then if the master is in an unsafe state any slave movement is effectively cancelled</summary>
    public MasterLevelGroupLockout MasterLevelGroupLockout
    {
      get { return masterLevelGroupLockout; }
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
      ValueEventArgs result;
      double currentMaster = ((RealValueEventArgs) masterDisplayVal).RealValue;
      // A null result makes FindUngroupedVal stop and reject the desired value.
      if (respectLockout && masterLevelGroupLockout != null && masterLevelGroupLockout.MasterLevelBlocksSlaveMoves(currentMaster))
      {
        result = null;
      }
      else
      {
        result = new RealValueEventArgs(RemoveRelativeGrouping(
          ((RealValueEventArgs) desiredDisplayVal).RealValue,
          currentMaster,
          ((RealValueEventArgs) masterDisplayValWhenGrouped).RealValue));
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
      // Only the current master value and its baseline matter here; other masters are chained by
      // the caller.
      return new RealValueEventArgs(ApplyRelativeGrouping(
          ((RealValueEventArgs) preGroupingVal).RealValue,
          ((RealValueEventArgs) masterDisplayVal).RealValue,
          ((RealValueEventArgs) masterDisplayValWhenGrouped).RealValue));
    }
  }
}
