using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  /// <summary>
  /// <para>
  ///   A passthrough class which simply forwards the PrepareEventArgs and ValueEventArgs
  ///   from the aggregated control to the controls assigned to this function.
  /// </para>
  /// <para>
  ///   This class caches the prepare data received from the aggregated control, optionally
  ///   overriding its base colour and legends, so that the assigned controls don't
  ///   "forget" about the prepare data of the underlying function.
  /// </para>
  /// </summary>
  public class StraightThroughFunction : AssignerFunction
  {
    /// <summary>
    /// Passthrough gate : "Source" e.g. the control to aggregate
    /// </summary>
    private readonly EventAssignerControl sourceControl;
    /// <summary>
    /// Optional override of the base colour.
    /// </summary>
    private readonly System.Nullable<LedColourType> colourOverride;
    /// <summary>
    /// Optional override of the legends.
    /// </summary>
    private readonly string[] legendsOverride;
    /// <summary>
    /// When true, legend overrides are applied only if the incoming first legend is non-empty, so
    /// blank incoming legends stay blank.
    /// </summary>
    private readonly bool keepBlankLegends;

    /// <summary>
    /// Constructor - simplest of scenarios
    /// </summary>
    /// <param name="functionId">Identifier to create this function with</param>
    /// <param name="control">Assigner control to aggregate</param>
    /// <param name="overrideColour">Base colour override of underlying function</param>
    /// <param name="overrideLegends">Legend override of underlying function</param>
    /// <param name="preserveBlankLegends">Legend override behaviour</param>
    public StraightThroughFunction(FunctionId functionId, EventAssignerControl control,
      System.Nullable<LedColourType> overrideColour = default(LedColourType?), 
      string[] overrideLegends = null, bool preserveBlankLegends = true)
      : base(functionId, DisplayAs.FaderOrPlinth, null, InputValidity.Valid, OutputValidity.Inhibited,
        DisplayUnits.NotApplicable, LedColourType.White, true)
    {
      // Events are subscribed in the constructor; the instance stays referenced by the control's
      // event handlers.
      this.sourceControl = control;
      this.colourOverride = overrideColour;
      this.legendsOverride = overrideLegends;
      this.keepBlankLegends = preserveBlankLegends;
      // From now on every Prepare from the control replaces the cached prepare data.
      control.PrepareChanged += OnControlPrepareChanged;
      // Display values are relayed without caching or transformation.
      control.DisplayChanged += OnControlDisplayChanged;
      control.ProcessDisconnectChanged += OnControlProcessDisconnectChanged;
    }

    /// <summary>
    /// Constructor - does not specify base colour override, legends
    /// or legend preservation options
    /// </summary>
    /// <param name="control">Assigner control to aggregate</param>
    public StraightThroughFunction(EventAssignerControl control)
      : this (new FunctionId(control.Id.Name, control.Id.Regularity, control.Id.Regular, control.Id.Index), control)
    {
    }

    /// <summary>
    /// Constructor - In this case a function identifier is supplied,
    /// and an adjunct control [of the same function name as the supplied 
    /// function id] is created and used internally.
    /// </summary>
    /// <param name="functionId">Function identifier to use in creation</param>
    public StraightThroughFunction(FunctionId functionId)
    : this(functionId, new EventAssignerControl(functionId.Name, functionId.Regularity, functionId.Regular, functionId.Index))
    {
    }

    /// <summary>
    /// Default prepare args
    /// </summary>
    private static readonly PrepareEventArgs s_defaultPrepareData = new PrepareEventArgs() { InputValid = InputValidity.Inhibited, OutputValid = OutputValidity.Inhibited };

    /// <summary>
    /// Gets the identifier of the aggregated control.
    /// </summary>
    protected ControlId ControlId { get { return this.sourceControl.Id; } }
    /// <summary>
    /// A fallback is built only when nothing is cached, so prepare data received from the control
    /// is never replaced here. The fallback has both input and output inhibited, with overrides
    /// applied.
    /// </summary>
    protected override void CollatePrepareData()
    {
      if (PrepareData == null)
      {
        // With no overrides configured, this caches the shared static instance itself, which Show
        // detects by reference.
        PrepareData = ApplyOverrides(s_defaultPrepareData);
      }
    }

    /// <summary>
    /// Caches the prepare data of the aggregated control and prepares all assigned controls.
    /// </summary>
    /// <param name="sender">unused [event signature]</param>
    /// <param name="e">EventData to process</param>
    private void OnControlPrepareChanged(object sender, PrepareEventArgs e)
    {
      // Overrides are applied to a clone, never to the control's own arguments, so the source is
      // unaffected.
      PrepareData = ApplyOverrides(e);
      // Displays are not resent on prepare; the next display value comes from the control's own
      // DisplayChanged.
      PrepareAllControls(PrepareDisplayAction.DontCallDisplay);
    }

    /// <summary>
    /// Performs optional specialisations to the arguments passed into the method
    /// </summary>
    /// <param name="args">Arguments to specialise</param>
    /// <returns>Specialised result</returns>
    private PrepareEventArgs ApplyOverrides(PrepareEventArgs args)
    {
      PrepareEventArgs prepareArgs;
      // With no overrides configured, the same instance is returned without cloning.
      if (!colourOverride.HasValue && this.legendsOverride == null)
      {
        prepareArgs = args;
      }
      else
      {
        /* Clone them */
        PrepareEventArgs form = args.Clone() as PrepareEventArgs;
        /* If there's an override colour, then... override it */
        if (colourOverride.HasValue)
        {
          // A colour override applies regardless of the incoming colour.
          form.BaseColour = colourOverride.Value;
        }
        /* If there's an override legends array AND the (passed in) args.legends
         * contains anything (or, the preserve blank legends bool is false to always override)...
         * override them
         */
        if (this.legendsOverride != null)
        {
          // These legends are read from the original args, not from the clone, to decide whether
          // to override.
          string[] legends = args.Legends;
          // && binds tighter than ||. Legends are overridden when preservation is off, or when the
          // incoming legends exist and the first one is non-empty. For example, if preservation is
          // on and the first incoming legend is "", the blank legends are kept.
          if (!this.keepBlankLegends || legends != null && legends.Length > 0 && legends[0].Length > 0)
          {
            // The override array is shared by reference across every clone it is placed in.
            form.Legends = this.legendsOverride;
          }
        }
        prepareArgs = form;
      }
      return prepareArgs;
    }

    /// <summary>
    /// Proffers Display() events to the display list
    /// </summary>
    /// <param name="sender">unused [event signature]</param>
    /// <param name="e">event data to proffer</param>
    private void OnControlDisplayChanged(object sender, ValueEventArgs e)
    {
      // Values are displayed without any override; only prepare data is specialised.
      SendToDisplays(e);
    }

    /// <summary>
    /// Handles the ProcessDisconnect event of the aggregated control.
    /// </summary>
    /// <remarks>
    /// Passes the process disconnect on to all assigned controls and forgets
    /// the last displayed value.
    /// </remarks>
    /// <param name="sender">unused [event signature]</param>
    /// <param name="e">unused [event signature]</param>
    /// <seealso cref="AssignerControl.ProcessDisconnect"/>
    private void OnControlProcessDisconnectChanged(object sender, EventArgs e)
    {
      // Disconnect is passed on before the cached value is cleared.
      ProcessDisconnectAllControls();

      /* The last displayed value no longer applies, so erase it without
       * sending anything. */
      ClearLastDisplayedValueWithoutSending();
    }

    /// <summary>
    /// Input method.
    /// </summary>
    /// <param name="e">ValueEventArgs "driven by controller or surface"</param>
    protected internal override void Input(ValueEventArgs e)
    {
      // Input from assigned controls is relayed back through the aggregated control, making the
      // pass-through two-way.
      sourceControl.Send(e);
    }

    /// <summary>
    /// Overrides default show to provide some extra debugging.
    /// </summary>
    /// <param name="preamble">Precursor to the display lines</param>
    public override void Show(string preamble)
    {
      ShowAssignableFunction(preamble);
      // The comparison is by reference, so it only marks the fallback that was cached without
      // cloning.
      Console.WriteLine("{0}Cached Prepare data{1}:", preamble, PrepareData == s_defaultPrepareData ? " (s_defaultPrepareData)" : string.Empty);
      Console.WriteLine("{0}  {1}", preamble, PrepareData);
    }
  }

  /// <summary>
  /// A creator for generating a passthrough gate control/function pair.
  /// </summary>
  public class StraightThroughFunctionControlPair
  {
    /// <summary>
    /// The downstream control instance  
    /// </summary>
    private readonly EventAssignerControl control;
    /// <summary>
    /// The upstream function instance
    /// </summary>
    private readonly AssignerFunction function;

    /// <summary>
    /// Constructor - creates an instance only. Clients will need to assign the 
    /// control to something in order for anything to happen.  Creates a passthrough
    /// function and an inert control.
    /// </summary>
    /// <param name="functionId">Function (function name+regularity+index via inheritance) to create</param>
    /// <param name="controlId">Control (control name+regularity+index) to create</param>
    /// <param name="overrideColour">Optional override of base colour in eventual assignment.</param>
    /// <param name="overrideLegends">Optional override of legends in eventual assignment.</param>
    /// <param name="preserveBlankLegends">Optional override of blank legends preservation in eventual assignment.</param>
    public StraightThroughFunctionControlPair(FunctionId functionId, ControlId controlId,
      System.Nullable<LedColourType>  overrideColour = null, 
      string[] overrideLegends = null, bool preserveBlankLegends = true)
    {
      // The control must exist before the function, because the function subscribes to its events
      // in its constructor.
      control = new EventAssignerControl(controlId);
      // The control is not assigned here; until AssignToFunction runs, the pair receives nothing.
      this.function = new StraightThroughFunction(functionId, control, overrideColour, overrideLegends, preserveBlankLegends);
    }

    /// <summary>
    /// Alternative constructor.  Assigns the created control/function pair to the 
    /// originally supplied function id.  This is useful for using the straight-through
    /// function in lieu of the function it aggregates [to give better control prepare data].
    /// </summary>
    /// <param name="functionId">Function (function name+regularity+index via inheritance) to create</param>
    /// <param name="originalFunctionId">Function (function name+regularity+index) to assign to upon successful creation</param>
    /// <param name="originalFunctionLocation">Whether the original function is located in the universal section or a group.</param>
    /// <param name="overrideColour">Optional override of base colour in eventual assignment.</param>
    /// <param name="overrideLegends">Optional override of legends in eventual assignment.</param>
    /// <param name="preserveBlankLegends">Optional override of blank legends preservation in eventual assignment.</param>
    public StraightThroughFunctionControlPair(FunctionId functionId, FunctionId originalFunctionId,
      AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.GroupOrUniversal,
      System.Nullable<LedColourType> overrideColour = null, string[] overrideLegends = null, bool preserveBlankLegends = true)
      : this(functionId, new ControlId(functionId.Name + "_control", functionId.Regularity, functionId.Regular, functionId.Index),
        overrideColour, overrideLegends, preserveBlankLegends)
    {
      // Assignment runs after both objects exist, so events raised by it reach a subscribed
      // function.
      this.AssignToFunction(originalFunctionId, originalFunctionLocation);
    }

    /// <summary>
    /// Alternative constructor.  See "Alternative constructor above", but the
    /// originalFunctionLocation is derived from the Location value in
    /// the NetworkFunctionId structure. 
    /// 
    /// This method is useful when specifically assigning to a local-or-remote function.
    /// </summary>
    /// <param name="functionId">Function (function name+regularity+index via inheritance) to create</param>
    /// <param name="originalFunctionId">Function (function name+regularity+index) to assign to upon successful creation</param>
    /// <param name="overrideColour">Optional override of base colour in eventual assignment.</param>
    /// <param name="overrideLegends">Optional override of legends in eventual assignment.</param>
    /// <param name="preserveBlankLegends">Optional override of blank legends preservation in eventual assignment.</param>
    public StraightThroughFunctionControlPair(FunctionId functionId, NetworkFunctionId originalFunctionId,
      System.Nullable<LedColourType>  overrideColour = null, string[] overrideLegends = null, bool preserveBlankLegends = true)
      : this(functionId, (FunctionId)originalFunctionId, originalFunctionId.Location, overrideColour, overrideLegends, preserveBlankLegends)
    {
    }

    /// <summary>
    /// Accessor.  Gets the function names+regularity+index
    /// </summary>
    public FunctionId FunctionId { get { return this.function.Id; } }

    /// <summary>
    /// Accessor.  Gets the control name+regularity+index
    /// </summary>
    public ControlId ControlId { get { return control.Id; } }

    /// <summary>
    /// Assigns the created control to any function
    /// </summary>
    /// <param name="functionId">Function name+Regularity+index to assign the containing control to.</param>
    /// <param name="functionLocation">Whether the function is located in the universal section or a group.</param>
    public void AssignToFunction(FunctionId functionId, AssignerFunctionLocation functionLocation = AssignerFunctionLocation.GroupOrUniversal)
    {
      // It can be called again to assign the same control to another function.
      Assigner.TheAssigner.AssignById(control, functionId, functionLocation);
    }
  }
}
