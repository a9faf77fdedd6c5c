using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  /// <summary>
  /// Grouping for a function with no masters: the display value always equals the ungrouped value.
  /// </summary>
  public class NoGenericGrouping : GenericGrouping
  {
    public NoGenericGrouping(GenericFunction genericFunction) : base(genericFunction)
    {
    }

    /// <param name="desiredDisplayVal">What we want our value to look like, grouping-wise</param>
    public override ValueEventArgs FindUngroupedVal(ValueEventArgs desiredDisplayVal, bool respectLockout = true)
    {
      // There is no grouping to remove, so the desired value already is the ungrouped value.
      return desiredDisplayVal;
    }

    /// <param name="ungroupedVal">The value that we have NOW and want to display</param>
    public override void ProcessGrouping(ValueEventArgs ungroupedVal)
    {
      GenericFunction.ApplyDisplayValue(ungroupedVal);
    }

    /// <param name="displayVal">The value that we have NOW and want to display</param>
    public override ValueEventArgs ApplyUndisplayedVcaGrouping(ValueEventArgs displayVal)
    {
      return displayVal;
    }
  }
}
