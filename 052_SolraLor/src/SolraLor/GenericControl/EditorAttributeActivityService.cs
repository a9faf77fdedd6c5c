/*
 * A real-valued gain offset parameter that starts at 0 and has no storage and master/slave
 * grouping. After each hardware update it raises OffsetChanged so subscribers can read the new
 * Offset.
 */
namespace SolraLor.GenericControl {
  using System;
  using PRIRORA.GenericFunctionLib;
  using PRIRORA.AssignerLib;
  using PRIRORA.SolraLor.GenericControl;
  using PRIRORA.NetworkTypes;

  sealed class EditorAttributeActivityService : GainParameterControlRealGenericFunction, IOffsetsValue<double> {
    private static readonly string[] namesHandle = { "GnOf", "Gain offset" };

    public EditorAttributeActivityService(FunctionId categoryHeader)
      : base(0) {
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
      // Marks the assigner as accepting real-valued input.
      GenericAssignerFunction.SetInputValidity(InputValidity.SupportsRealValues, true);
    }

    protected override void UpdateHardware() {
      base.UpdateHardware();
      // Raised after the base update, so handlers reading Offset see the value just applied.
      UncheckEmulatorAndClonePane();
    }

    /// <summary>
    /// The offset is simply the parameter's current real value.
    /// </summary>
    public double Offset => CurrentRealValue.RealValue;

    public event EventHandler OffsetChanged;

    private void UncheckEmulatorAndClonePane() {
      // Copying the delegate first means a handler removed between the null check and the call
      // cannot cause a null invocation.
      EventHandler e = OffsetChanged;
      if (e != null) {
        e(this, EventArgs.Empty);
      }
    }
  }
}
