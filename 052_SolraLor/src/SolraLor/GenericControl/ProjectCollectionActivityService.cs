/*
 * Linkable knob assigner that shifts values by an offset taken from an IOffsetsValue source. Raw
 * input has the offset subtracted before the base assigner sees it. Display, current and linked
 * input values get it added back, and the prepared ranges are shifted by it. Offset is replaced
 * whenever the source raises OffsetChanged. Every read and write of Offset happens under one lock,
 * so a conversion uses a single offset throughout.
 */
namespace SolraLor.GenericControl {
  using System;
  using PRIRORA.GenericFunctionLib;
  using PRIRORA.SolraLor.GenericControl;
  using PRIRORA.NetworkTypes;
  using PRIRORA.UtilsLib;

  sealed class ProjectCollectionActivityService : ActionLinkableKnobGenericAssignerFunction {
    private double propStoreEnabledAndcontainerInstance;
    /// <summary>
    /// Lock guarding Offset against concurrent change during conversions and range preparation.
    /// </summary>
    private readonly object namesCollectionAndlogCount = new object();

    public ProjectCollectionActivityService(
      FunctionId categoryHeader,
      DisplayAs containerInstance,
      string[] logCount,
      RealGenericFunction versionAvailable,
      double managerList)
      : base(
        categoryHeader,
        containerInstance,
        logCount,
        versionAvailable,
        false,
        ScaleType.Linear,
        managerList,
        DisplayUnits.Number) { }

    public double Offset {
      get => propStoreEnabledAndcontainerInstance;

      private set => propStoreEnabledAndcontainerInstance = value;
    }

    public void SortConnectionAndClonePane(IOffsetsValue<double> categoryHeader) {
      // After this, each OffsetChanged from the source copies its Offset here.
      categoryHeader.OffsetChanged += ReplaceActivityAndClonePane;
    }

    private void ReplaceActivityAndClonePane(object categoryHeader, EventArgs containerInstance) {
      var e = categoryHeader as IOffsetsValue<double>;
      // The sender must be the IOffsetsValue source that raised the event.
      PriroraAssert.Assert(e != null);
      lock (namesCollectionAndlogCount) {
        Offset = e.Offset;
        // Re-prepares without display and refreshes outputs, so outputs reflect the new offset at
        // once.
        PrepareAgainNoDisplay();
        GenericFunction.RefreshOutputs();
      }
    }

    protected override void CollatePrepareData() {
      base.CollatePrepareData();
      var e = PrepareData as RealPrepareEventArgs;
      if (e == null) {
        return;
      }

      lock (namesCollectionAndlogCount) {
        // All four bounds move by the same amount, e.g. scaled 0..10 with offset 2 becomes 2..12.
        e.ScaledMax += Offset;
        e.ScaledMin += Offset;
        e.TravelMax += Offset;
        e.TravelMin += Offset;
      }
    }

    public override ValueEventArgs AssignerAction(
      ValueEventArgs currentDisplayValue,
      ValueEventArgs currentUngroupedValue,
      ValueEventArgs linkedRawInputVal,
      out bool ignoreAction) {
      lock (namesCollectionAndlogCount) {
        // Removes the offset before the base handles input, e.g. raw 5 with offset 2 reaches the
        // base as 3.
        var normalizedInput = new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue - Offset);
        return base.AssignerAction(currentDisplayValue, currentUngroupedValue, normalizedInput, out ignoreAction);
      }
    }

    public override ValueEventArgs ConvertToOutput(
      ValueEventArgs currentDisplayVal,
      ValueEventArgs currentUngroupedVal,
      ValueEventArgs currentVal) {
      lock (namesCollectionAndlogCount) {
        // Adds the offset back to display and current values, e.g. internal 3 with offset 2 is
        // output as 5, mirroring AssignerAction.
        RealValueEventArgs normalizedDisplayVal = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue + Offset),
                           normalizedVal = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + Offset);
        return base.ConvertToOutput(normalizedDisplayVal, currentUngroupedVal, normalizedVal);
      }
    }

    protected override ValueEventArgs GetLinkedInputValue(
      ValueEventArgs inputFunctionPreviousDisplayValue,
      ValueEventArgs inputFunctionNewDisplayValue,
      ValueEventArgs inputFunctionNewUngroupedValue) {
      ValueEventArgs linkedInputValue = base.GetLinkedInputValue(
        inputFunctionPreviousDisplayValue,
        inputFunctionNewDisplayValue,
        inputFunctionNewUngroupedValue);
      var specificLinkedInputValue = linkedInputValue as RealValueEventArgs;
      if (specificLinkedInputValue != null) {
        // Linked input is shifted into offset space the same way as output values.
        linkedInputValue = new RealValueEventArgs(specificLinkedInputValue.RealValue + Offset);
      }
      else {
        // Reaching here means a non-real linked value, which is unexpected; the value then passes
        // through unshifted.
        PriroraAssert.Assert(false);
      }

      return linkedInputValue;
    }
  }
}
