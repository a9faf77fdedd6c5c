/*
 * "Achieved Gain" real parameter with a knob assigner, no storage and master/slave grouping. Its
 * starting value is 100 when the process runs on a console or pretends to, otherwise 0.
 */
namespace SolraLor.GenericControl {
  using PRIRORA.GenericFunctionLib;
  using PRIRORA.SolraLor.GenericControl;
  using PRIRORA.NetworkTypes;
  using PRIRORA.UtilsLib;

  sealed class ServerInvokerActivityService : GainParameterControlRealGenericFunction {
    private static readonly string[] namesHandle = { "AcGn", "Achieved Gain" };

    public ServerInvokerActivityService(FunctionId categoryHeader) : base(DeployReferenceAndClonePane()) {
      SetFunctions(
        new KnobGenericAssignerFunction(
          categoryHeader,
          DisplayAs.FloatingPoint,
          namesHandle,
          this,
          false,
          ScaleType.Linear,
          double.NaN,
          double.NaN,
          1,
          DisplayUnits.Number,
          default(KnobGenericAssignerFunction.LinkBehaviour)),
        new NoGenericStorage(this),
        new LinkToMasterSlaveGenericGrouping(this));
    }

    /// <summary>
    /// Re-evaluated on each read, not cached.
    /// </summary>
    internal static bool FindFormAndClonePane => ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;

    private static double DeployReferenceAndClonePane() {
      // E.g. when running as a service with no pretend flag, the parameter starts at 0.
      return !FindFormAndClonePane ? 0 : 100;
    }
  }
}
