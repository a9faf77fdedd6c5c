/*
 * Bit-flag test for SignalFlows; a zero flag always tests true.
 */
namespace PRIRORA.SolraLor
{
  public static class SignalFlowsExtensions
  {
    public static bool HasBitFlag(this SignalFlows signalFlows, SignalFlows signalFlow)
    {
      return (signalFlows & signalFlow) == signalFlow;
    }
  }
}
