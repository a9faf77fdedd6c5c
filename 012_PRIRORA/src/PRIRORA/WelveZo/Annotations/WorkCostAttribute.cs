using System;

namespace PRIRORA.WelveZo.Annotations
{
  /// <summary>
  /// Allows the specification of an approximate cost for performing work associated with the specified
  /// field. The time should be a round number and reflect the time required to perform all associated
  /// hardware interactions. In essence this is a generic method to inform worst case handling delay
  /// for hardware commands, so it must reflect the reality of device interactions.
  /// </summary>
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public class WorkCostAttribute : Attribute
  {
    /// <summary>
    /// Default work cost to be used if no annotation has been applied to the enumeration entry.
    /// </summary>
    public static uint DefaultWorkCostMs = 15;
    /// <summary>
    /// Create a work cost annotation of the specified cost.
    /// </summary>
    /// <param name="workCostInMs">Cost in ms.</param>
    public WorkCostAttribute(uint workCostInMs)
    {
      // Any uint is accepted, including zero. Fields without this attribute use DefaultWorkCostMs,
      // a mutable static set to 15 ms. For comparison, ParameterId.PadState declares 110 ms.
      m_workCostInMs = workCostInMs;
    }

    /// <summary>
    /// The specified cost in Ms.
    /// </summary>
    public uint WorkCostInMs
    {
      get { return m_workCostInMs; }
    }

    /// <summary>
    /// Fixed at construction and never changed afterwards.
    /// </summary>
    private readonly uint m_workCostInMs;
  }
}
