using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
  public class OffsetRelativeMasterSlaveGenericGrouping : RealRelativeMasterSlaveGenericGrouping
  {
    /// <param name="realGenericFunction">The function being grouped; must be some sort of real</param>
    public OffsetRelativeMasterSlaveGenericGrouping(RealGenericFunction realGenericFunction, MasterLevelGroupLockout masterLevelGroupLockout = null) :
      base(realGenericFunction, masterLevelGroupLockout)
    { }

    /// <param name="ungroupedSlave">x</param>
    /// <param name="currentMaster">currentMaster</param>
    /// <param name="masterWhenGrouped">y</param>
    /// <returns>x + currentMaster - y</returns>
    protected override double ApplyRelativeGrouping(double ungroupedSlave, double currentMaster, double masterWhenGrouped)
    {
      // Example: baseline 2, master now 5, slave 1 shows 1 + (5 - 2) = 4.
      double realValue = currentMaster - masterWhenGrouped;
      return ungroupedSlave + realValue;
    }

    /// <param name="groupedSlave">g</param>
    /// <param name="currentMaster">currentMaster</param>
    /// <param name="masterWhenGrouped">y</param>
    /// <returns>g - currentMaster + y</returns>
    protected override double RemoveRelativeGrouping(double groupedSlave, double currentMaster, double masterWhenGrouped)
    {
      double realValue = currentMaster - masterWhenGrouped;
      // The offset is infinite when the master or its baseline is infinite; subtracting it would
      // give an infinite or NaN slave value.
      if (double.IsInfinity(realValue))
      {
        // an infinite master offset cannot be removed
        s_trace.TraceEvent(TraceEventType.Warning, 0, "OffsetRelativeMasterSlaveGenericGrouping.RemoveRelativeGrouping trapped infinity value for {0}.", GenericFunction.GenericAssignerFunction.Id);
        // Returns the slave value unchanged, as the factor grouping does when it cannot remove its factor.
        return groupedSlave;
      }
      // Inverse of ApplyRelativeGrouping: 4 - (5 - 2) = 1.
      return groupedSlave - realValue;
    }
  }
}
