/*
 * Integer parameter starting at -1 over the full int range, with no storage or grouping. Its
 * assigner is a ContextAttributeActivityService whose meter entry tracks each value set.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl {
  sealed class PageEditorActivityService : ParameterControlIntRealGenericFunction {
    public PageEditorActivityService(FunctionId categoryHeader)
      : base(-1, int.MinValue, int.MaxValue) {
      SetFunctions(
        new ContextAttributeActivityService(categoryHeader, this),
        new NoGenericStorage(this),
        new NoGenericGrouping(this));
    }

    /// <summary>
    /// Empty override, so the base update does not run for this parameter.
    /// </summary>
    protected override void UpdateHardware() { }

    public override void SetValue(int value) {
      base.SetValue(value);
      // Forwards the value to the assigner's meter entry, which re-prepares only when the value
      // differs.
      AllocateFileAndClonePane.AttachSolutionAndClonePane = value;
    }

    public ContextAttributeActivityService AllocateFileAndClonePane => GenericAssignerFunction as ContextAttributeActivityService;
  }
}
