using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
  /// <summary>
  /// A RealToLed class instance is simply a container for a RealControl instance
  /// and a LED function instance.  It provides a mechanism to translate real ranges
  /// into LED states on another function.
  /// </summary>
  public class RealToLed
  {
    /// <summary>
    /// The real control
    /// </summary>
    private readonly RealControl realControl;
    /// <summary>
    /// The LED state function = discrete real value to LED colour+state mapper
    /// </summary>
    private readonly RealLedFunction ledFunction;
    /// <summary>
    /// Mapping from real range to Led states, 
    /// </summary>
    private readonly SortedDictionary<double, LedValueEventArgs> ledStates;
    /// <summary>
    /// The "default" LED state which is selected
    /// when incoming values are below all keys of the SortedDictionary<>
    /// </summary>
    private readonly LedValueEventArgs defaultLedState;

    /// <summary>
    /// Keys of ledStates are lower thresholds of the real value, each mapped to the LED state shown
    /// from that threshold upwards.
    /// </summary>
    public RealToLed(FunctionId realFunctionId,
      string ledFunctionName, string[] ledFunctionLegends,
      SortedDictionary<double, LedValueEventArgs> ledStates, LedValueEventArgs defaultLedState,
      AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Here)
    {
      // Assignment happens after both members are built, so an early Display or Prepare can reach
      // them.
      Assigner assigner = Assigner.TheAssigner;
      // The dictionary is kept by reference, so later changes the caller makes to it alter the
      // mapping.
      this.ledStates = ledStates;
      this.defaultLedState = defaultLedState;

      // The control name is derived from the LED function name, e.g. "Mute" becomes
      // "MuteRealToLedControl".
      string realControlName = ledFunctionName + "RealToLedControl";
      realControl = new RealControl(realControlName,
        realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, this);

      // The LED function shares the real function's regularity, regular and index, and starts
      // Inhibited.
      ledFunction = new RealLedFunction(ledFunctionName,
        realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, ledFunctionLegends, this);

      // The control is assigned to the real function so that its Display calls carry that
      // function's value.
      assigner.AssignById(realControl, realFunctionId, realFunctionLocation);
    }

    /// <summary>
    /// Constructor.  Builds the real function identifier and passes everything on.
    /// </summary>
    /// <param name="realFunctionName">Name of the real function to assign the real control to</param>
    /// <param name="realFunctionRegularity">Regularity spec of both the real control and LED function</param>
    /// <param name="realFunctionRegular">Regular spec of both the real control and LED function</param>
    /// <param name="realFunctionIndex">Index spec of both the real control and LED function</param>
    /// <param name="ledFunctionName">Name to give the LED function.</param>
    /// <param name="ledFunctionLegends">Legends to give the LED function.</param>
    /// <param name="ledStates">Collection of real->LED state mappings.</param>
    /// <param name="defaultLedState">State to select when a real value can't be mapped to
    /// a discrete LED state.</param>
    /// <param name="realFunctionLocation">Determines whether to assign the control to a universal or group function</param>
    public RealToLed(string realFunctionName,
      AssignerRegularity realFunctionRegularity, int realFunctionRegular, int realFunctionIndex,
      string ledFunctionName, string[] ledFunctionLegends,
      SortedDictionary<double, LedValueEventArgs> ledStates, LedValueEventArgs defaultLedState,
      AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.Here)
      : this(new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
        ledFunctionName, ledFunctionLegends, ledStates, defaultLedState, realFunctionLocation)
    {
    }

    /// <summary>
    /// Shared trace object used by the parent class and all children to reduce spam in the severity server console.
    /// </summary>
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealToLed");

    /// <summary>
    /// Container exposure accessor
    /// </summary>
    public AssignerFunction LedFunction { get { return ledFunction; } }

    /// <summary>
    /// Called by RealControl upon receipt of Display()
    /// </summary>
    /// <param name="newValue">Real value received by Display()</param>
    protected void RealValueChanged(double newValue)
    {
      // A SortedDictionary enumerates in ascending key order, so LastOrDefault picks the greatest
      // key that is not above the value. With keys 0, 0.5 and 1, a value of 0.7 selects the state
      // for 0.5. A value of -0.2 matches no key; the default pair's Value is then null and the
      // default state is used. A key mapped to a null state also falls back to the default. The
      // scan is linear in the number of keys.
      LedValueEventArgs newLedState = ledStates.LastOrDefault((ledState) => newValue >= ledState.Key).Value ?? defaultLedState;
      // The state is re-sent on every Display, even when it has not changed.
      ledFunction.SetLedState(newLedState);
    }

    /// <summary>
    /// Real control class for real to LED sub control
    /// </summary>
    protected class RealControl : AssignerControl
    {
      /// <summary>
      /// The instance which created this control
      /// </summary>
      private readonly RealToLed owner;

      /// <summary>
      /// Mandatory constructor.  Just inits base and
      /// copies the supplied owner reference into a private variable.
      /// </summary>
      /// <param name="controlName">Name of the control to be created</param>
      /// <param name="controlRegularity">Regularity of the control being created</param>
      /// <param name="controlRegular">The regular if this control is in a group-based regularity</param>
      /// <param name="controlIndex">Index of the control to be created</param>
      /// <param name="adaptor">The instance of the owning class, so a reference can be stored</param>
      public RealControl(string controlName,
        AssignerRegularity controlRegularity, int controlRegular, int controlIndex, RealToLed adaptor)
        : base(controlName, controlRegularity, controlRegular, controlIndex)
      {
        this.owner = adaptor;
      }

      /// <summary>
      /// Receives display value.
      /// </summary>
      /// <param name="e">Value event data</param>
      public override void Display(ValueEventArgs e)
      {
        RealValueEventArgs realValueEventData = e as RealValueEventArgs;
        if (realValueEventData == null)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0, "RealToLed.Control Display() called but ValueEventArgs ({0}) isn't RealValueEventArgs", e.GetType());
        }
        else
        {
          // Only the numeric value is passed on; the surface id of the event is not used.
          this.owner.RealValueChanged(realValueEventData.RealValue);
        }
      }

      /// <summary>
      /// Called to proffer Prepare events to the control.
      /// </summary>
      /// <param name="e">Prepare event data</param>
      public override void Prepare(PrepareEventArgs e)
      {
        // Prepare data is forwarded without being cached, so this class keeps no validity state of
        // its own.
        HelperFunctions.PassOnPrepareData(e, owner.ledFunction, false, true, true, true);
      }

      /// <summary>
      /// Sends a real value from this control.
      /// </summary>
      /// <param name="newValue">The real value to send</param>
      public void SetRealValue(double newValue)
      {
        // The value is sent without a surface id.
        Send(new RealValueEventArgs(newValue));
      }
    }

    /// <summary>
    /// Specialisation of AssignerFunction.  Mainly provides a method to set the LED state.
    /// </summary>
    protected class RealLedFunction : AssignerFunction
    {
      /// <summary>
      /// Exports the production of legend length, since an amount of logic uses
      /// and interacts with it
      /// </summary>
      public const int ShortLegendLength = 4;

      /// <summary>
      /// Back-reference to the several-functions-in-one class that spawned this instance.
      /// </summary>
      private readonly RealToLed owner;

      /// <summary>
      /// Mandatory constructor.  Just inits base, copies the supplied owner
      /// reference into a private variable and adds the legends.
      /// </summary>
      /// <param name="functionToCreateName">Name of the function to be created</param>
      /// <param name="functionToCreateRegularity">Regularity of the function to be created</param>
      /// <param name="functionToCreateRegular">The regular if this function is in a group-based regularity</param>
      /// <param name="functionToCreateIndex">Index of the function to be created</param>
      /// <param name="legends">List of 10 legend strings</param>
      /// <param name="adaptor">The instance of the owning class, so a reference can be stored</param>
      public RealLedFunction(string functionToCreateName,
        AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, 
        string[] legends, RealToLed adaptor)
        : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, 
        DisplayAs.DisplayAsSwitch, null,
        InputValidity.InputInvalid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, LedColourType.White, true)
      {
        // Legends are added once at construction; prepare data forwarded later may supersede them.
        this.owner = adaptor;
        AddLegends(legends);
      }

      /// <summary>
      /// Not doing anything since this function doesn't react to input.
      /// </summary>
      /// <param name="e">Event data sent to this function by a connected controller instance</param>
      protected internal override void Input(ValueEventArgs e)
      {
      }

      /// <summary>
      /// Method to set the state of the LED
      /// </summary>
      /// <param name="newLedState">LED state to set</param>
      public void SetLedState(LedValueEventArgs newLedState)
      {
        // The state is sent as given; a null argument is not replaced by the default here.
        this.SendToDisplays(newLedState);
      }
    }
  }
}
