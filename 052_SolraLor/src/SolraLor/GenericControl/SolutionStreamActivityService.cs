/*
 * Analogue gain parameter starting at 0, whose ProjectCollectionActivityService assigner applies
 * offsets from a linked source. Storage is chosen from the AutoSection argument, and grouping is
 * master/slave.
 */
namespace SolraLor.GenericControl {
  using PRIRORA.GenericFunctionLib;
  using PRIRORA.SolraLor.GenericControl;
  using PRIRORA.NetworkTypes;

  sealed class SolutionStreamActivityService : GainParameterControlRealGenericFunction {
    private const double wrapperEnabledAndlogCount = 0.5;
    private static readonly string[] namesHandle = { "Gain", "Analogue Gain" };

    public SolutionStreamActivityService(FunctionId categoryHeader, AutoSection containerInstance)
      : base(wrapperEnabledAndlogCount - wrapperEnabledAndlogCount) {
      SetFunctions(
        new ProjectCollectionActivityService(
          categoryHeader,
          DisplayAs.FloatingPoint,
          namesHandle,
          this,
          wrapperEnabledAndlogCount),
        CheckConnectionAndClonePane(containerInstance),
        BuildRegistryAndClonePane());
    }

    private GenericStorage CheckConnectionAndClonePane(AutoSection categoryHeader) {
      // With Disable no value is kept; any other section gets offset snapshot storage for that
      // section.
      if (categoryHeader == AutoSection.Disable) {
        return new NoGenericStorage(this);
      }

      return new OffsetRealSnapshotStorageGenericStorage(this, categoryHeader);
    }

    private LinkToMasterSlaveGenericGrouping BuildRegistryAndClonePane() {
      return new LinkToMasterSlaveGenericGrouping(this);
    }
  }
}
