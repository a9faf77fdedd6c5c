/*
 * A display-only assigner function: the constructor packs name, regularity, regular and index into
 * a FunctionId and chains to another constructor, and any input value is ignored.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
  public partial class DisplayFunction : AssignerFunction
  {
    private static readonly string[] defaultLegends = { "DispLgnd" };

    public DisplayFunction(string name,
      AssignerRegularity regularity, int regular, int index,
      string displayString, string altDisplayString = null,
      LedColourType baseColour = LedColourType.White)
      : this(new FunctionId(name, regularity, regular, index),
        displayString, altDisplayString, baseColour)
    {
    }

    protected override void Input(ValueEventArgs e)
    {
    }
  }
}
