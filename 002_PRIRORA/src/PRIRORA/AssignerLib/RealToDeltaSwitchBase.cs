using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.Utils;

namespace PRIRORA.AssignerLib
{
  /// <summary>
  /// Abstract base class for all real to Delta switch classes
  /// </summary>
  /// <remarks>
  /// This class is common to all assigner library classes that take as their input a Real value
  /// and output a switch action value (such as a scroll value) when the switch function is operated.
  /// </remarks>
  public abstract class RealToDeltaSwitchBase
  {
    /// <summary>
    /// Shared trace object used by the parent class and all children to reduce spam in the severity server console.
    /// </summary>
    protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("RealToDeltaSwitchBase");

    /// <summary>
    /// The real control which drives the whole switch mechanism.
    /// </summary>
    private readonly RealToDeltaSwitchBase.RealControl realControl;
    /// <summary>
    /// The switch function which produces the switch actions.
    /// </summary>
    private readonly RealToDeltaSwitchBase.DeltaSwitchFunction switchFunction;

    /// <summary>
    /// Gets the value required to produce a switch action.  Child classes specialise this method
    /// to produce different switch actions depending on the target ID.
    /// </summary>
    /// <param name="surfaceId">ID of the target surface</param>
    /// <returns> A ValueEventArgs describing the required switch action to produce</returns>
    protected abstract ValueEventArgs GetSwitchActionValue(short surfaceId);

    /// <summary>
    /// Protected constructor
    /// </summary>
    /// <remarks>
    /// This base class cannot be instantiated [it is an abstract base class] so it has no publicly 
    /// visible constructors. Descendants must invoke the following base constructor which
    /// initialises the switch function name and legends, and assigns the real control to
    /// a FunctionId.
    /// </remarks>
    /// <param name="realFunctionId">Function to assign the real control to, which drives the whole switch mechanism.</param>
    /// <param name="switchFunctionName">Unique name to assign to the switch function.</param>
    /// <param name="switchFunctionLegends">Legends to assign to the switch function as a list of 10 4-character strings.</param>
    protected RealToDeltaSwitchBase(FunctionId realFunctionId, string switchFunctionName, string[] switchFunctionLegends,
      AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.GroupOrUniversal)
    {
      // The control name is derived from the switch function name, so a switch named "Zoom" gets a
      // control named "ZoomRealToDeltaSwitchControl"; unique switch names therefore keep the
      // control names distinct too.
      string realControlName = switchFunctionName + "RealToDeltaSwitchControl";
      // The control takes its regularity, regular and index from the real function it will be
      // assigned to.
      realControl = new RealControl(realControlName,
        realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, this);

      // The switch function shares that regularity, regular and index. The DeltaSwitchFunction
      // constructor starts it Inhibited until a Prepare arrives.
      switchFunction = new DeltaSwitchFunction(switchFunctionName,
        realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, switchFunctionLegends, this);

      // Assignment comes last. Any Prepare or Display delivered from here on dereferences both
      // switchFunction and realControl, so both must already exist.
      Assigner.TheAssigner.AssignById(realControl, realFunctionId, realFunctionLocation);
    }

    /// <summary>
    /// Accessor for derived classes wishing to interact with the switch function.
    /// </summary>
    public AssignerFunction SwitchFunction { get { return switchFunction; } }

    /// <summary>
    /// Handler for when the PrepareData method of the control fires.  Calls
    /// ApplyControlPrepareData to permit specialisation and updates the validity
    /// state of the switch function accordingly.
    /// </summary>
    /// <remarks>
    /// PrepareData is the mechanism by which the underlying function populates its
    /// information regarding its state, eg its enum or ranged state, its real
    /// value range, its ten legends, its switch state, etc.  Largely that is
    /// useless to the real switch function owner, so ApplyControlPrepareData
    /// gives the parent class a chance to specialise the reaction.
    /// 
    /// Following that is UpdateInputValidity so that the parent class can
    /// update its internal state [also specialised via a virtual function]
    /// to determine whether it should remain active or go inactive in
    /// inhibit mode.
    /// </remarks>
    private void OnControlPrepareData()
    {
      // This must run before UpdateInputValidity. Overrides of SwitchInputShouldBeValid may depend
      // on state that ApplyControlPrepareData records from the same Prepare.
      ApplyControlPrepareData(realControl.LatestPrepareEventArgs);
      // This runs on every Prepare, and each call also forces the switch LED off through the
      // SetInputValidity override.
      UpdateInputValidity();
    }

    /// <summary>
    /// Handler for when the Display method of the control fires.  Calls
    /// ApplyControlDisplayData to permit specialisation.
    /// </summary>
    /// <remarks>
    /// Display is the mechanism by which the underlying function receives its
    /// values, but largely that's useless to the real switch function owner.  
    /// However in some cases the underlying function's value is required,
    /// hence ApplyControlDisplayData.
    /// </remarks>
    private void OnControlDisplay()
    {
      // The argument may be null if no Display has arrived yet, which is why overrides must
      // tolerate null.
      ApplyControlDisplayData(realControl.LatestValueEventArgs);
    }

    /// <summary>
    /// Gives child classes input to specialise the reaction to PrepareData.
    /// </summary>
    /// <remarks>
    /// Note that the argument to this method is the PrepareEventArgs stored
    /// in the hosting control.  All specialisations should gracefully handle
    /// a null parameter.
    /// </remarks>
    /// <param name="e">Additional argument to transmit with the PrepareData state-change</param>
    protected virtual void ApplyControlPrepareData(PrepareEventArgs e)
    {
    }

    /// <summary>
    /// Gives child classes input to specialise the reaction to Display.
    /// </summary>
    /// <remarks>
    /// Note that the argument to this method is the ValueEventArgs stored
    /// in the hosting control.  All specialisations should gracefully handle
    /// a null parameter.
    /// </remarks>
    /// <param name="e">Carries real value data to permit specialisation.</param>
    protected virtual void ApplyControlDisplayData(ValueEventArgs e)
    {
    }

    /// <summary>
    /// Called to set the validity state of the switch control based upon the
    /// outcome of a call to the virtual SwitchInputShouldBeValid, [whose
    /// default implementation returns the InputValidity state of the latest
    /// PrepareEventArgs argument].
    /// </summary>
    protected void UpdateInputValidity()
    {
      // Any false result inhibits the switch function rather than leaving its previous state in
      // place.
      switchFunction.SetInputValidity(SwitchInputShouldBeValid()
        ? InputValidity.Valid : InputValidity.Inhibited);
    }

    /// <summary>
    /// Called by UpdateInputValidity to allow specialising classes to
    /// control the input validity of the switch function.
    /// </summary>
    /// <returns>The default implementation returns whether the PrepareData
    /// argument for the real function contains valid "InputValidity" state.
    /// </returns>
    protected virtual bool SwitchInputShouldBeValid()
    {
      // This is null until the first Prepare reaches the control.
      PrepareEventArgs latestPrepareData = realControl.LatestPrepareEventArgs;
      // Before the first Prepare the switch therefore counts as invalid and stays Inhibited.
      return latestPrepareData == null ? false : (latestPrepareData.InputValid == InputValidity.Valid);
    }

    /// <summary>
    /// Sends the switch action value for the given surface through the real control.
    /// The value is obtained via a virtual method in order to allow derived classes
    /// to control their behaviour.
    /// </summary>
    /// <param name="surfaceId">Surface to produce the value for, usually obtained from an e.SurfaceId</param>
    private void SendSwitchAction(short surfaceId)
    {
      // A derived class may return null to suppress the action for a given surface.
      ValueEventArgs eventData = GetSwitchActionValue(surfaceId);
      // When it does, nothing at all is sent through the real control.
      if (eventData != null)
      {
        // The action goes out through the real control, so it reaches whatever function that
        // control is assigned to.
        realControl.Send(eventData);
      }
    }

    /// <summary>
    /// The real control class that this library uses.
    /// </summary>
    protected class RealControl : AssignerControl
    {
      /// <summary>
      /// The switch instance that owns this control.
      /// </summary>
      private readonly RealToDeltaSwitchBase owner;
      /// <summary>
      /// The most recent ValueEventArgs data sent to this
      /// control via Display()
      /// </summary>
      private ValueEventArgs latestValueEventArgs;
      /// <summary>
      /// The most recent PrepareEventArgs data sent to this
      /// control via Prepare()
      /// </summary>
      private PrepareEventArgs latestPrepareEventArgs;

      /// <summary>
      /// Constructor, references the owner specified and initialises the base.
      /// </summary>
      /// <param name="controlName">Desired name of the control.</param>
      /// <param name="controlRegularity">Regularity [group/universal] that the control will be in.</param>
      /// <param name="controlRegular">Group number of that regularity, or -1 if universal.</param>
      /// <param name="controlIndex">Index of the control within that regularity.</param>
      /// <param name="adaptor">An instance of the RealToDeltaSwitchBase class that this is a member of.</param>
      public RealControl(string controlName,
        AssignerRegularity controlRegularity, int controlRegular, int controlIndex,
        RealToDeltaSwitchBase adaptor)
        : base(controlName, controlRegularity, controlRegular, controlIndex)
      {
        // The back-reference lets Display and Prepare call the owner's private handlers.
        owner = adaptor;
      }

      /// <summary>
      /// Gets the most recent ValueEventArgs sent to this control
      /// via Display().
      /// </summary>
      public ValueEventArgs LatestValueEventArgs { get { return latestValueEventArgs; } private set { latestValueEventArgs = value; } }

      /// <summary>
      /// Gets the most recent PrepareEventArgs sent via Prepare() to
      /// this control.  Could return null.
      /// </summary>
      public PrepareEventArgs LatestPrepareEventArgs { get { return latestPrepareEventArgs; } private set { latestPrepareEventArgs = value; } }

      /// <summary>
      /// Handler for when Display() is sent to this control.  Calls methods
      /// on the parent to do the bulk of the work.
      /// </summary>
      /// <param name="e">Value event data</param>
      public override void Display(ValueEventArgs e)
      {
        // Store before notifying, because OnControlDisplay reads LatestValueEventArgs rather than
        // taking a parameter.
        LatestValueEventArgs = e;
        // The owner only sees the stored arguments, not this call's parameter directly.
        owner.OnControlDisplay();
      }

      /// <summary>
      /// Handler for when Prepare() is sent to this control.  Calls methods
      /// on the parent to do the bulk of the work.
      /// </summary>
      /// <param name="e">Prepare event data</param>
      public override void Prepare(PrepareEventArgs e)
      {
        // The prepare data is forwarded to the switch function before it is cached. Anything that
        // reads LatestPrepareEventArgs during this call still sees the previous Prepare.
        HelperFunctions.PassOnPrepareData(e, owner.switchFunction, false, true, true, false);
        // This must precede OnControlPrepareData. That handler and SwitchInputShouldBeValid read
        // the property, not the argument.
        LatestPrepareEventArgs = e;
        // Validity is recomputed after the switch function has received the forwarded prepare
        // data.
        owner.OnControlPrepareData();
      }
    }

    /// <summary>
    /// The switch function that this library uses. This function is the one which
    /// generates the switch actions.
    /// </summary>
    protected class DeltaSwitchFunction : AssignerFunction
    {
      /// <summary>
      /// The RealToDeltaSwitchBase instance that this instance takes a reference to
      /// in order that both classes can call methods defined in each other.
      /// </summary>
      private readonly RealToDeltaSwitchBase owner;

      /// <summary>
      /// Constructor, references the parent controlling object into a member
      /// variable.
      /// </summary>
      /// <param name="functionToCreateName">Desired name of this function.</param>
      /// <param name="functionToCreateRegularity">Intended assigned Regularity of this function.</param>
      /// <param name="functionToCreateRegular">The intended assigned group number if Regularity is group, else -1 if universal.</param>
      /// <param name="functionToCreateIndex">The intended index of this function in its range.</param>
      /// <param name="legends">List of ten 4-character legends to be optionally displayed by some surfaces on the function.</param>
      /// <param name="adaptor">An instance of the RealToDeltaSwitchBase class that this is a member of.</param>
      /// <remarks>
      /// The switch function is of switch type.
      /// </remarks>
      public DeltaSwitchFunction(string functionToCreateName,
        AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, 
        string[] legends, RealToDeltaSwitchBase adaptor)
        : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
        DisplayAs.Switch, null, InputValidity.Inhibited, OutputValidity.Valid, DisplayUnits.NotApplicable, LedColourType.White, true)
      {
        // The owner reference is needed so Input can call the private SendSwitchAction.
        owner = adaptor;
        AddLegends(legends);
      }

      /// <summary>
      /// Handles receipt of a Switch event, either controller- or surface- generated.
      /// Updates the LED and produces the switch action.
      /// </summary>
      protected internal override void Input(ValueEventArgs e)
      {
        // Only switch events can produce an action; any other event type is rejected here.
        SwitchValueEventArgs switchEventData = e as SwitchValueEventArgs;
        if (switchEventData == null)
        {
          // Wrong-typed input is traced and dropped, and the LED is left untouched.
          s_trace.TraceEvent(TraceEventType.Error, 0, "RealToDeltaSwitch.DeltaSwitchFunction received invalid input {0}", e);
          return;
        }

        // Only four switch event types do anything; every other type is ignored and sends
        // nothing.
        bool switchActionRequested;
        switch (switchEventData.SwitchValue)
        {
          // A momentary press both lights the LED and fires one action.
          case SwitchEventType.MomentarySwitchedOn:
            SendToDisplays(LedValueEventArgs.On);
            switchActionRequested = true;
            break;
          // Release only extinguishes the LED; no action is sent on release.
          case SwitchEventType.MomentarySwitchedOff:
          case SwitchEventType.IntermittentSwitchedOff:
            SendToDisplays(LedValueEventArgs.Off);
            switchActionRequested = false;
            break;
          // A continuous press fires an action each time it arrives but leaves the LED as it is,
          // so repeats do not flicker it.
          case SwitchEventType.ContinuousPressed:
            switchActionRequested = true;
            break;
          // All remaining event types are ignored without an error trace.
          default:
            switchActionRequested = false;
            break;
        }
        if (switchActionRequested)
        {
          // The surface id is passed through so GetSwitchActionValue can target the originating
          // surface.
          owner.SendSwitchAction(switchEventData.SurfaceId);
        }
      }

      /// <summary>
      /// Specialisation of class to additionally reset the LED so it doesn't flash
      /// when it's inhibited.
      /// </summary>
      /// <param name="validity">The validity state to set the input to</param>
      /// <param name="prepareAgain">Whether to automatically transmit Prepare event data</param>
      public override bool SetInputValidity(InputValidity validity, bool prepareAgain = true)
      {
        // The LED is forced off on every validity change, including changes to Valid, so a lit LED
        // never survives an inhibit.
        SendToDisplays(LedValueEventArgs.Off);
        // The base decides whether Prepare is re-sent, according to prepareAgain.
        return base.SetInputValidity(validity, prepareAgain);
      }
    }
  }


  /// <summary>
  /// A real to Delta switch which sends a scroll value when the switch is operated.
  /// </summary>
  public class ScrollToDeltaSwitch : RealToDeltaSwitchBase
  {
    /// <summary>
    /// The scroll value 
    /// </summary>
    private int scrollValue;

    /// <summary>
    /// Constructor.  Not much to do, pass all through to base.
    /// </summary>
    /// <param name="realFunctionId">Function to assign the real control to, which drives the whole switch mechanism.</param>
    /// <param name="switchFunctionName">Unique name to assign to the switch function.</param>
    /// <param name="switchFunctionLegends">Legends to assign to the switch function as a list of 10 4-character strings.</param>
    /// <param name="scrollValue">The scroll value to send when the switch is operated</param>
    public ScrollToDeltaSwitch(FunctionId realFunctionId, string switchFunctionName, string[] switchFunctionLegends, int scrollValue,
      AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.GroupOrUniversal)
      : base(realFunctionId, switchFunctionName, switchFunctionLegends, realFunctionLocation)
    {
      // The scroll value can still be changed later through the public setter, and each action
      // reads its current value.
      ScrollValue = scrollValue;
    }

    /// <summary>
    /// Gets the scroll value of this instance
    /// </summary>
    public int ScrollValue { get { return scrollValue; } set { scrollValue = value; } }

    /// <summary>
    /// Specialisation of base to trace an error if the PrepareData isn't what is expected.
    /// </summary>
    /// <param name="e"></param>
    protected override void ApplyControlPrepareData(PrepareEventArgs e)
    {
      /* Probably we don't care about the validity state of the real control,
       * because the RTDS SwitchValidity state specialisation standardises validity
       * testing via an out-of-band mechanism, and we fly in the face of that by
       * not checking this state. */
      if (!(e is ScrollPrepareEventArgs))
      {
        // The argument can be null (see the base remarks). In that case the message ends with an
        // empty type name, and only a trace results; validity is unaffected.
        s_trace.TraceEvent(TraceEventType.Error, "Expected ScrollPrepareEventArgs, got " + e?.GetType());
      }
    }

    /// <summary>
    /// Specialisation of base returning the scroll value of this instance.
    /// </summary>
    /// <param name="surfaceId">ID of target surface</param>
    /// <returns>Returns a ScrollValueEventArgs containing value assigned to this instance.</returns>
    protected override ValueEventArgs GetSwitchActionValue(short surfaceId)
    {
      // The same scroll value is sent for every surface; only the surface id varies.
      return new ScrollValueEventArgs(ScrollValue, surfaceId);
    }
  }
}
