/*
 * Keeps a two-state flag driven by switch events and shows it as an LED on or off. The constructor
 * adds optional legends, sets the initial state and pushes it to the displays. Input toggles on
 * Triggered, forces on for SetOn and off for SetOff, and refreshes displays after any of these
 * three, even when the state did not change.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
  public class ToggleSwitchFunction : AssignerFunction
  {
    public ToggleSwitchFunction(string name, AssignerRegularity regularity, int regular, int index,
      string[] legends = null, bool initialState = false)
      : base(name, regularity, regular, index, DisplayAs.Toggle, null,
        InputValidity.Switch, OutputValidity.Parallel, DisplayUnits.BlockDisplay)
    {
      if (legends != null)
      {
        AddLegends(legends);
      }
      state = initialState;
      UpdateDisplays();
    }

    private void UpdateDisplays()
    {
      SendToDisplays(state ? LedValueEventArgs.On : LedValueEventArgs.Off);
    }

    protected override void Input(ValueEventArgs e)
    {
      // Values that are not switch events, and other switch event types, are ignored and send
      // nothing.
      var switchValueEventArgs = e as SwitchValueEventArgs;
      if (switchValueEventArgs != null)
      {
        bool useful = false;
        if (switchValueEventArgs.SwitchValue == SwitchEventType.Triggered)
        {
          state = !state;
          useful = true;
        }
        else if (switchValueEventArgs.SwitchValue == SwitchEventType.SetOn)
        {
          state = true;
          useful = true;
        }
        else if (switchValueEventArgs.SwitchValue == SwitchEventType.SetOff)
        {
          state = false;
          useful = true;
        }
        if (useful)
        {
          UpdateDisplays();
        }
      }
    }

    private bool state;
  }
}
