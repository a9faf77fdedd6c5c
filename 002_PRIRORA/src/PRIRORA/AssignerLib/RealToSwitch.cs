using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.Utils;

namespace PRIRORA.AssignerLib
{
  /// <summary>
  /// A RealToSwitch class instance is simply a container for a RealControl instance
  /// and a switch function instance.  It lights the switch when the real value is at
  /// a given value, and sends values to the real control when the switch is operated.
  /// </summary>
  public class RealToSwitch
  {
    /// <summary>
    /// The real control
    /// </summary>
    private readonly RealControl realControl;
    /// <summary>
    /// The LED state function - controlling colour and on/off
    /// </summary>
    private readonly RealSwitchFunction switchFunction;
    /// <summary>
    /// Default tolerance on testing the equality of the real control
    /// </summary>
    public const double DefaultLedTolerance = 0.0000001;
    /// <summary>
    /// The discrete real value at which the LED state is on.
    /// </summary>
    private readonly double onRealValue;
    /// <summary>
    /// The optional discrete value which is sent when the switch is turned off.
    /// </summary>
    private readonly double? offRealValue;
    /// <summary>
    /// Tolerance on the difference between the real value and the on value
    /// for which the LED is on
    /// </summary>
    private readonly double ledTolerance;
    /// <summary>
    /// LED state sent when the real value is at the on value
    /// </summary>
    private readonly LedValueEventArgs onLedState;
    /// <summary>
    /// LED state sent when the real value is not at the on value
    /// </summary>
    private readonly LedValueEventArgs offLedState;

    /// <summary>
    /// [Old] Constructor.  Constructs the 2 required functions, and transitions
    /// them to an appropriate state.
    /// </summary>
    /// <param name="realFunctionName">Name to give this function</param>
    /// <param name="realFunctionRegularity">Regularity [group/universal] of this function</param>
    /// <param name="realFunctionRegular">only valid if regularity is group, the group number to assign to </param>
    /// <param name="realFunctionIndex">Ordinal index of this function in its regularity</param>
    /// <param name="switchFunctionName">Name to assign to the switch function (a unique name must be used)</param>
    /// <param name="switchFunctionLegends">Set of 10 legends to assign to this function</param>
    /// <param name="realValue">Discrete real control value (probably a Level, etc) to transition the LED state on</param>
    /// <param name="onLedValue">State transition value to assign to the LED when realValue is reached [default On]</param>
    /// <param name="offLedValue">State transition value to assign to the LED when realValue is left [default Off]</param>
    /// <param name="realFunctionLocation">Whether function to be created will be group or universal</param>
    /// <param name="ledTolerance">Testing tolerance between recorded real equality</param>
    /// <param name="switchFunctionBaseColour"></param>
    public RealToSwitch(string realFunctionName, AssignerRegularity realFunctionRegularity,
      int realFunctionRegular, int realFunctionIndex,
      string switchFunctionName, string[] switchFunctionLegends, double realValue,
      LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null,
      AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.GroupOrUniversal, 
      double ledTolerance = DefaultLedTolerance, LedColourType? switchFunctionBaseColour = null,
      double? switchOffValue = null)
      : this(new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
        new FunctionId(switchFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex), switchFunctionLegends,
        realValue, onLedValue, offLedValue, realFunctionLocation, ledTolerance, switchFunctionBaseColour,
        switchOffValue)
    {
    }

    /// <summary>
    /// [New] Constructor.  Constructs the 2 required functions, and transitions
    /// them to an appropriate state.  The new part of this constructor is
    /// that the switch id must be explicitly supplied, since it can be assigned
    /// to another regularity than the real function.
    /// </summary>
    /// <param name="realFunctionName">Name to give this function</param>
    /// <param name="realFunctionRegularity">Regularity [group/universal] of this function</param>
    /// <param name="realFunctionRegular">only valid if regularity is group, the group number to assign to </param>
    /// <param name="realFunctionIndex">Ordinal index of this function in its regularity</param>
    /// <param name="switchFunctionId">Identifier of switch function to be created.</param>
    /// <param name="switchFunctionLegends">Set of 10 legends to assign to this function</param>
    /// <param name="realValue">Discrete real control value (probably a Level, etc) to transition the LED state on</param>
    /// <param name="onLedValue">State transition value to assign to the LED when realValue is reached [default On]</param>
    /// <param name="offLedValue">State transition value to assign to the LED when realValue is left [default Off]</param>
    /// <param name="realFunctionLocation">Whether function to be created will be group or universal</param>
    /// <param name="ledTolerance">Testing tolerance between recorded real equality</param>
    /// <param name="switchFunctionBaseColour"></param>
    public RealToSwitch(string realFunctionName, AssignerRegularity realFunctionRegularity,
      int realFunctionRegular, int realFunctionIndex,
      FunctionId switchFunctionId, string[] switchFunctionLegends, double realValue,
      LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null,
      AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.GroupOrUniversal, 
      double ledTolerance = DefaultLedTolerance, LedColourType? switchFunctionBaseColour = null,
      double? switchOffValue = null)
      : this(new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
        switchFunctionId, switchFunctionLegends,
        realValue, onLedValue, offLedValue, realFunctionLocation, ledTolerance, switchFunctionBaseColour,
        switchOffValue)
    {
    }

    /// <summary>
    /// [Newest] Constructor.  Constructs the 2 required functions, and transitions
    /// them to an appropriate state.
    /// </summary>
    /// <param name="realFunctionId">Identifier of the driving real function</param>
    /// <param name="switchFunctionName">Name to assign to the switch function (a unique name must be used)</param>
    /// <param name="switchFunctionLegends">(Optional) set of 10 legends to assign to this function</param>
    /// <param name="realValue">Discrete real control value (probably a Level, etc) to transition the LED state on</param>
    /// <param name="onLedValue">EventData of "on" state.  Defaults to On</param>
    /// <param name="offLedValue">EventData of "off" state.  Defaults to Off</param>
    /// <param name="realFunctionLocation">Whether function to be created will be group or universal</param>
    /// <param name="ledTolerance">Explicit testing precision between recorded real equality [optional, defaults to "DefaultLedTolerance"].</param>
    /// <param name="switchFunctionBaseColour"></param>
    public RealToSwitch(FunctionId realFunctionId,
      string switchFunctionName, string[] switchFunctionLegends, double realValue,
      LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null,
      AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.GroupOrUniversal,
      double ledTolerance = DefaultLedTolerance, LedColourType? switchFunctionBaseColour = null, double? switchOffValue = null)
      : this(realFunctionId,
        new FunctionId(switchFunctionName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index), switchFunctionLegends,
        realValue, onLedValue, offLedValue, realFunctionLocation, ledTolerance, switchFunctionBaseColour,
        switchOffValue)
    {
    }

    /// <summary>
    /// [Newest extreme] Constructor.  Constructs the 2 required functions, and transitions
    /// them to an appropriate state.
    /// </summary>
    /// <param name="realFunctionId">Identifier of the driving real function</param>
    /// <param name="switchFunctionId">Identifier of the switch function to be created, which can have a different regularity or even index than the real function.</param>
    /// <param name="switchFunctionLegends">(Optional) set of 10 legends to assign to this function</param>
    /// <param name="realValue">Discrete real control value (probably a Level, etc) to transition the LED state on</param>
    /// <param name="onLedValue">EventData of "on" state.  Defaults to On</param>
    /// <param name="offLedValue">EventData of "off" state.  Defaults to Off</param>
    /// <param name="realFunctionLocation">Whether function to be created will be group or universal</param>
    /// <param name="ledTolerance">Explicit testing precision between recorded real equality [optional, defaults to "DefaultLedTolerance"].</param>
    /// <param name="switchFunctionBaseColour"></param>
    public RealToSwitch(FunctionId realFunctionId, FunctionId switchFunctionId, string[] switchFunctionLegends, double realValue,
      LedValueEventArgs onLedValue = null, LedValueEventArgs offLedValue = null,
      AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.GroupOrUniversal,
      double ledTolerance = DefaultLedTolerance, LedColourType? switchFunctionBaseColour = null, double? switchOffValue = null)
    {
      // A null on state falls back to plain On.
      onLedState = onLedValue ?? LedValueEventArgs.On;
      // A null off state falls back to plain Off.
      offLedState = offLedValue ?? LedValueEventArgs.Off;
      onRealValue = realValue;
      // When this is null, there is no off value: Unlatch sends nothing and a momentary press
      // always sends the on value.
      offRealValue = switchOffValue;
      // The tolerance is not validated. With zero or a negative value the LED can never light,
      // because the comparison below is strict.
      this.ledTolerance = ledTolerance;

      // The control takes its name from the switch id, and its regularity and index from the real
      // id, since it is assigned to the real function below.
      string realControlName = switchFunctionId.Name + "RealToSwitchControl";
      realControl = new RealControl(realControlName,
        realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, this);

      // A null base colour means White, the same colour the other switch classes use.
      switchFunction = new RealSwitchFunction(switchFunctionId, switchFunctionLegends, this, 
        switchFunctionBaseColour ?? LedColourType.White);

      // Assignment happens last, after both members used by Display and Prepare exist.
      Assigner.TheAssigner.AssignById(realControl, realFunctionId, realFunctionLocation);
    }

    /// <summary>
    /// Shared trace object used by the parent class and all children to reduce spam in the severity server console.
    /// </summary>
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealToSwitch");

    /// <summary>
    /// Container exposure accessor.
    /// </summary>
    public AssignerFunction SwitchFunction { get { return switchFunction; } }

    /// <summary>
    /// Called by RealControl when it receives a Display() method. This method
    /// moves the LED state of the switch function appropriately.
    /// </summary>
    /// <remarks>
    /// If the real control is in an "equals" vicinity [based on the stored tolerance]
    /// to the switch's stored control value then the LED is set on.  Otherwise it is set off.
    /// </remarks>
    /// <param name="newValue">Real value received by Display()</param>
    private void RealValueChanged(double newValue)
    {
      // The comparison is strict. With on value 0.5 and the default tolerance of 0.0000001, a
      // value of 0.50000005 lights the LED and 0.5000002 does not.
      bool isOn = Math.Abs(newValue - onRealValue) < ledTolerance;
      // The switch function records the state as well as displaying it, and the momentary toggle
      // below depends on it.
      switchFunction.SetLedState(isOn);
    }

    /// <summary>
    /// Sends a real value through the real control.
    /// </summary>
    /// <param name="value">Real value to send</param>
    /// <param name="surfaceId">The ID of the surface sending the event</param>
    private void SendRealValue(double value, short surfaceId)
    {
      // The originating surface id travels with the value.
      RealValueEventArgs controlEventData = new RealValueEventArgs(value, surfaceId);
      this.realControl.Send(controlEventData);
    }

    /// <summary>
    /// The real control of this class.
    /// </summary>
    protected class RealControl : AssignerControl
    {
      /// <summary>
      /// The Switch class that references this instance
      /// </summary>
      private readonly RealToSwitch owner;

      /// <summary>
      /// Constructor.  Most parameters are copied to base.
      /// </summary>
      /// <param name="controlName">Desired (unique) name of this control</param>
      /// <param name="controlRegularity">Intended assigned Regularity of this control</param>
      /// <param name="controlRegular">The intended assigned group number if Regularity is group, else -1 if universal.</param>
      /// <param name="controlIndex">The intended index of this control in its range.</param>
      /// <param name="adaptor">The instance of the owning class that references this instance</param>
      public RealControl(string controlName,
        AssignerRegularity controlRegularity, int controlRegular, int controlIndex, 
        RealToSwitch adaptor)
        : base(controlName, controlRegularity, controlRegular, controlIndex)
      {
        this.owner = adaptor;
      }

      /// <summary>
      /// Handler for Display() sent to this control.  Calls 
      /// methods of the instance that created this control to dispose of the value passed.
      /// </summary>
      /// <param name="e">The real value in a ValueEventArgs object (which could be any ValueEventArgs derived object)</param>
      public override void Display(ValueEventArgs e)
      {
        RealValueEventArgs realValueEventData = e as RealValueEventArgs;
        if (realValueEventData == null)
        {
          s_trace.TraceEvent(TraceEventType.Error, 0, "RealToSwitch.Control Display() called but ValueEventArgs ({0}) isn't RealValueEventArgs", e.GetType());
        }
        else
        {
          // Only the numeric value is used; the surface id of the event is ignored.
          this.owner.RealValueChanged(realValueEventData.RealValue);
        }
      }

      /// <summary>
      /// Receives prepare events and proffers them to the switch function
      /// </summary>
      /// <param name="e">Prepare event data</param>
      public override void Prepare(PrepareEventArgs e)
      {
        // Prepare data is forwarded without being cached.
        HelperFunctions.PassOnPrepareData(e, owner.switchFunction, false, true, true, true);
      }
    }

    /// <summary>
    /// Switch function whose LED shows whether the real control is at the on value,
    /// and whose switch events send the on or off value to the real control.
    /// </summary>
    protected class RealSwitchFunction : AssignerFunction
    {
      /// <summary>
      /// Exports the production of legend length, since an amount of logic uses
      /// and interacts with it
      /// </summary>
      public const int ShortLegendLength = 4;
      /// <summary>
      /// Back-reference to the several-functions-in-one class that spawned this instance.
      /// </summary>
      private readonly RealToSwitch owner;
      /// <summary>
      /// The state of the LED
      /// </summary>
      private bool ledState;

      /// <summary>
      /// Mandatory constructor.  Just references the supplied class instance, initialises the
      /// base class instance, and stocks its legends.
      /// </summary>
      /// <param name="functionToCreateId">The identifier to use in creating this function</param>
      /// <param name="legends">Switch legends</param>
      /// <param name="adaptor">Instance of the class which created this instance</param>
      /// <param name="baseColour">Base colour of the function</param>
      public RealSwitchFunction(FunctionId functionToCreateId,
        string[] legends, RealToSwitch adaptor, LedColourType baseColour)
        : base(functionToCreateId, DisplayAs.Switch, null,
        InputValidity.Inhibited, OutputValidity.Valid, DisplayUnits.NotApplicable, baseColour, true)
      {
        // The owner reference gives Input access to the on and off values and to SendRealValue.
        owner = adaptor;
        AddLegends(legends);
      }

      /// <summary>
      /// Handles switch events by sending the on or off real value
      /// to the real control.
      /// </summary>
      /// <param name="e">Switch event data</param>
      protected internal override void Input(ValueEventArgs e)
      {
        SwitchValueEventArgs switchEventData = e as SwitchValueEventArgs;
        if (switchEventData == null)
        {
          // Wrong-typed input is traced and dropped without sending anything.
          s_trace.TraceEvent(TraceEventType.Error, 0, "RealToSwitch.Function received invalid input {0}", e);
          return;
        }
        // Null means no value is sent; event types not listed below leave it null.
        double? realValueToSend = null;
        switch (switchEventData.SwitchValue)
        {
          // A continuous press always sends the on value, whatever the LED shows.
          case SwitchEventType.ContinuousPressed: realValueToSend = owner.onRealValue; break;
          // Unlatch sends the off value, or nothing when no off value was configured.
          case SwitchEventType.Unlatch: realValueToSend = owner.offRealValue; break;
          case SwitchEventType.MomentarySwitchedOn:
            // This is a toggle driven by the displayed LED state, not by a local flag. With on
            // value 1.0 and off value 0.0, a lit LED sends 0.0 and an unlit one sends 1.0. Without
            // an off value the press always sends the on value.
            realValueToSend = owner.offRealValue == null ? owner.onRealValue
              : ledState ? owner.offRealValue.Value : owner.onRealValue;
            break;
        }
        if (realValueToSend!=null)
        {
          owner.SendRealValue(realValueToSend.Value, switchEventData.SurfaceId);
        }
      }

      /// <summary>
      /// Sets the LED state of this instance and sends the matching LED value to the displays.
      /// </summary>
      /// <param name="newLedState">True = LED is on, false = LED is off.</param>
      public void SetLedState(bool newLedState)
      {
          // The state is stored before displaying, so a momentary toggle always sees what was last
          // shown.
          this.ledState = newLedState;
          // Each call re-sends the on or off LED state, even when it is unchanged.
          SendToDisplays(newLedState ? owner.onLedState : owner.offLedState);
      }
    }
  }
}
