/*
 * Assigner for an integer meter value that never accepts input and only publishes meter prepare
 * data. That data is one analogue meter entry built from AttachSolutionAndClonePane, plus the
 * overload display mode. Both property setters call PrepareAgain so the published data follows the
 * stored values.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl {
  sealed class ContextAttributeActivityService : GenericAssignerFunction {
    private const MeterDomain previousUrlAndlogCount = MeterDomain.Analogue;
    private const short userDataSetAndlogCount = 0;
    private MeterOverloadDisplayMode categoryDisposed;
    private int timerPositionAndlogCount;
    private static readonly string[] parentKeywords = { "Mtr", "Meter" };

    public ContextAttributeActivityService(FunctionId categoryHeader, GenericFunction containerInstance)
      : base(
        categoryHeader,
        DisplayAs.Integer,
        parentKeywords,
        containerInstance,
        DisplayUnits.Number) {
      SetInputValidity(InputValidity.SupportsRealValues, true);
    }

    public int AttachSolutionAndClonePane {
      get => timerPositionAndlogCount;

      set {
        // Skips PrepareAgain when the value is unchanged, so repeated SetValue calls with the same
        // number cause no re-prepare.
        if (timerPositionAndlogCount == value) {
          return;
        }

        timerPositionAndlogCount = value;
        PrepareAgain();
      }
    }

    public override ValueEventArgs AssignerAction(
      ValueEventArgs currentDisplayValue,
      ValueEventArgs currentUngroupedValue,
      ValueEventArgs linkedRawInputVal,
      out bool ignoreAction) {
      // Input is always ignored here, so this function never changes the value itself.
      ignoreAction = true;
      return null;
    }

    public MeterOverloadDisplayMode DeployPaneAndClonePane {
      get => categoryDisposed;

      set {
        categoryDisposed = value;
        PrepareAgain();
      }
    }

    private MeterPrepareEventArgs.SourceInfo ProcessFormAndClonePane() {
      return new MeterPrepareEventArgs.SourceInfo(
        new MeterEntry(previousUrlAndlogCount, userDataSetAndlogCount, AttachSolutionAndClonePane),
        MeterSourceFormattingInfo.FormatUnawareFormattingInfo);
    }

    protected override void CollatePrepareData() {
      // The args object is created on the first call and reused after that.
      if (PrepareData == null) {
        PrepareData = new MeterPrepareEventArgs();
      }

      var e = PrepareData as MeterPrepareEventArgs;
      // Clearing first keeps exactly one source entry in the list, however often this runs.
      e.SourceInfoList.Clear();
      e.SourceInfoList.Add(ProcessFormAndClonePane());
      e.MeterOverloadDisplayMode = categoryDisposed;
      base.CollatePrepareData();
    }
  }
}
