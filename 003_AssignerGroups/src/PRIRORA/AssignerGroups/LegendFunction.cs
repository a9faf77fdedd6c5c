/*
 * Mirrors another function's legends onto block displays as a string list. Both constructors end
 * in the one that builds a helper control named after this function, subscribes to its
 * PrepareChanged event, and assigns it by name to the original function at this function's
 * regularity, regular and index. Each prepare change sets the base colour and sends the legends.
 */
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
  public class LegendFunction : AssignerFunction
  {
    private static readonly string[] defaultLegends = { "Lgnd" };

    private void OnPrepareChanged(object sender, PrepareEventArgs args)
    {
      SetBaseColour(args.BaseColour);
      // Null legends are sent as an empty list rather than null; otherwise the legends are copied
      // into a new list.
      SendToDisplays(args.Legends != null
        ? new StringListValueEventArgs(args.Legends.ToList())
        : new StringListValueEventArgs());
    }

    public LegendFunction(string name,
      AssignerRegularity regularity, int regular, int index,
      string originalFunctionName, AssignerFunctionLocation originalFunctionLocation)
      : this(new FunctionId(name, regularity, regular, index),
        originalFunctionName, originalFunctionLocation)
    {
    }

    public LegendFunction(FunctionId functionId,
      string originalFunctionName, AssignerFunctionLocation originalFunctionLocation)
      : base(functionId, DisplayAs.Legend, new StringListValueEventArgs(),
        InputValidity.Serial, OutputValidity.Parallel, DisplayUnits.BlockDisplay)
    {
      var helper = new AutoEventAssignerControl(functionId.Name + "_HelperCtrl", AssignerRegularity.IO);
      helper.PrepareChanged += OnPrepareChanged;
      AddLegends(defaultLegends);
      Assigner.TheAssigner.AssignByName(helper,
        originalFunctionName,
        functionId.Regularity,
        functionId.Regular,
        functionId.Index,
        originalFunctionLocation);
    }

    protected override void Input(ValueEventArgs e)
    {
    }
  }
}
