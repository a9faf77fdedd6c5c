/*
 * Shows another function's longest legend, passed through a format string, on block displays. The
 * constructor builds a helper control, subscribes to its PrepareChanged event and assigns it by
 * name to the original function at the same regularity, regular and index. Each prepare change
 * then sets this function's base colour and sends the formatted text to the displays.
 */
using System.Globalization;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
  public class FormattedLegendFunction : AssignerFunction
  {
    private static readonly TextValueEventArgs emptyText = new TextValueEventArgs(string.Empty);
    private static readonly string[] defaultLegends = { "FmLg" };
    private readonly string format;

    private void OnPrepareChanged(object sender, PrepareEventArgs args)
    {
      SetBaseColour(args.BaseColour);
      // The format uses the invariant culture and the longest legend fills placeholder {0}, e.g.
      // format "[{0}]" with legend "Mix" gives "[Mix]".
      string result = string.Format(CultureInfo.InvariantCulture, format, args.LongestLegend());
      this.SendToDisplays(new TextValueEventArgs(result));
    }

    public FormattedLegendFunction(string name,
      AssignerRegularity regularity, int regular, int index,
      string originalFunctionName, AssignerFunctionLocation originalFunctionLocation,
      string formatString)
      : base(name, regularity, regular, index, DisplayAs.LongestLegendOption, emptyText,
        InputValidity.Serial, OutputValidity.Parallel, DisplayUnits.BlockDisplay)
    {
      format = formatString;
      var helper = new AutoEventAssignerControl(name + "_HelperCtrl", AssignerRegularity.IO);
      helper.PrepareChanged += OnPrepareChanged;
      AddLegends(defaultLegends);
      Assigner.TheAssigner.AssignByName(helper,
        originalFunctionName, regularity, regular, index,
        originalFunctionLocation);
    }

    protected override void Input(ValueEventArgs e)
    {
    }
  }
}
