namespace PRIRORA.GenericFunctionLib;

using AssignerLib;
using NetworkTypes;
using UtilsLib;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Severity;

/// <summary>Class for handling the interaction between the <see cref="PRIRORA.AssignerLib.Assigner">Assigner</see>/<see cref="PRIRORA.AssignerLib.Assigner">Panel</see> and <see cref="GenericFunction" /> objects.</summary>
/// <seealso cref="T:AssignerLib.DisableableAssignerFunction" />
public abstract class GenericAssignerFunction : DisableableAssignerFunction
{
    #region Fields

    public const int ShortLegendLength = 4;

    /// <summary>
    /// Guards linkGroups. The touch path copies the set before calling into link groups. The value
    /// path and ShouldReplayOnTouch call into them while holding it.
    /// </summary>
    private readonly object linkGroupsLock = new();

    private readonly GenericFunction genericFunction;

    /// <summary>
    /// Non-null while a display value is forced. ForceDisplay compares it by reference.
    /// </summary>
    private ValueEventArgs forcedDisplayValue;
    
    /// <summary>
    /// The link groups this function belongs to.
    /// </summary>
    private System.Collections.Generic.HashSet<LinkGroup> linkGroups;

    private static readonly SeverityTraceSource traceSource = new(nameof(GenericAssignerFunction));
    #endregion

    #region Constructors
    /// <summary>Initializes a new instance of the <see cref="GenericAssignerFunction" /> class.</summary>
    /// <param name="functionId">The <see cref="PRIRORA.NetworkTypes.FunctionId">FunctionId</see> identifying this function.</param>
    /// <param name="displayAs">How to display this function.</param>
    /// <param name="legends">The predefined legends for this function.</param>
    /// <param name="genFunc">The corresponding generic function.</param>
    /// <param name="displayUnits">The display units for this function used in an <seealso cref="IMultipleDisplayedAssignerFunction" />.</param>
    protected GenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends, GenericFunction genFunc, DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown)
        : base(functionId, displayAs, null, InputValidity.InputValid, OutputValidity.OutputValid, displayUnits)
    {
        // Not checked for null. Input, CallUpdateDisplay and the linking code all dereference it.
        this.genericFunction = genFunc;
        this.AddLegends(legends);
    }

    /// <summary>Initializes a new instance of the <see cref="GenericAssignerFunction" /> class.</summary>
    /// <param name="name">The name of this function.</param>
    /// <param name="regularity">The <see cref="AssignerRegularity">AssignerRegularity</see> of this function.</param>
    /// <param name="regular">A number to define the regularity together with <paramref name="index" />.</param>
    /// <param name="index">A number to define the regularity together with <paramref name="regular" />.</param>
    /// <param name="displayAs">How to display this function.</param>
    /// <param name="legends">The predefined legends for this function.</param>
    /// <param name="genFunc">The corresponding generic function.</param>
    /// <param name="displayUnits">The display units for this function used in an <seealso cref="IMultipleDisplayedAssignerFunction" />.</param>
    protected GenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, string[] legends, GenericFunction genFunc, DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown)
        : this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, displayUnits)
    {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets the encapsulated <see cref="PRIRORA.GenericFunctionLib.GenericFunction">GenericFunction</see>.
    /// </summary>
    /// <value>The <see cref="PRIRORA.GenericFunctionLib.GenericFunction">GenericFunction</see> this function handles the interaction for.</value>
    public GenericFunction GenericFunction => this.genericFunction;
    #endregion

    #region Methods
    /// <summary>
    /// The set is created lazily on the first add. Adding the same group twice has no effect.
    /// </summary>
    public void AddLinkGroup(LinkGroup newLinkGroup)
    {
        PriroraAssert.Assert(newLinkGroup != null);

        lock (this.linkGroupsLock)
        {
            if (this.linkGroups == null)
            {
                this.linkGroups = new System.Collections.Generic.HashSet<LinkGroup>();
            }
            this.linkGroups.Add(newLinkGroup);
        }
    }

    /// <summary>
    /// The set goes back to null once empty, so a null check means "no groups". Removing an unknown
    /// group is a no-op.
    /// </summary>
    public void RemoveLinkGroup(LinkGroup linkGroup)
    {
        PriroraAssert.Assert(linkGroup != null);
        lock (this.linkGroupsLock)
        {
            if (this.linkGroups != null)
            {
                this.linkGroups.Remove(linkGroup);
                if (this.linkGroups.Count == 0)
                {
                    this.linkGroups = null;
                }
            }
        }
    }

    /// <summary>
    /// Touch events drive replay/write automation and link-group touch state. Any other input goes
    /// to the generic function and, if accepted, to the linked functions.
    /// </summary>
    protected override void Input(ValueEventArgs rawVal)
    {
        TouchValueEventArgs touchArgs;
        // Every raw input must be AssignerArgs, or this cast throws. The surface id is handed on
        // to the link groups.
        var sourceSurface = (int?)((AssignerArgs)rawVal).SurfaceId;

        if ((touchArgs = rawVal as TouchValueEventArgs) != null)
        {
            // no linking
            if (touchArgs.TouchValue == TouchEventType.TouchOn && this.ShouldReplayOnTouch())
            {
                // The replay event recurses into the non-touch branch before the link groups see
                // touch-on. GetLinkedInput hands replay events to linked functions unchanged.
                this.Input(new AutomationReplayValueEventArgs()
                {
                    SurfaceId = touchArgs.SurfaceId
                });
            }

            // linking
            LinkGroup[] localLinkGroups = null;
            // Copied under the lock so SetTouchState runs without holding it.
            lock (this.linkGroupsLock)
            {
                if (this.linkGroups != null)
                {
                    localLinkGroups = this.linkGroups.ToArray();
                }
            }

            if (localLinkGroups != null)
            {
                foreach (var activator in localLinkGroups)
                {
                    // Passes true on touch-off and false on touch-on.
                    activator.SetTouchState(this, touchArgs.TouchValue == TouchEventType.TouchOff, sourceSurface);
                }
            }

            // Write automation is issued only after the link groups have processed the touch-off.
            if (touchArgs.TouchValue == TouchEventType.TouchOff && this.ShouldWriteOnTouch())
            {
                this.Input(new AutomationWriteValueEventArgs()
                {
                    SurfaceId = touchArgs.SurfaceId
                });
            }
        }
        else
        {
            // Save current value
            var visualizeVal = this.genericFunction.CurrentDisplayValue;

            // Linking runs only when the generic function accepts the input. The value captured
            // above is the pre-change display value.
            if (this.genericFunction.AssignerInput(rawVal))
            {
                System.Collections.Generic.HashSet<GenericAssignerFunction> linkedInputs = null;
                // A HashSet makes a function reached through several groups receive the input only
                // once.
                lock (this.linkGroupsLock)
                {
                    if (this.linkGroups != null)
                    {
                        linkedInputs = new System.Collections.Generic.HashSet<GenericAssignerFunction>();
                        foreach (var linkingSource in this.linkGroups)
                        {
                            foreach (var target in linkingSource.GetLinkedFunctions(this, sourceSurface))
                            {
                                linkedInputs.Add(target);
                            }
                        }
                    }
                }

                if (linkedInputs != null && linkedInputs.Count > 0)
                {
                    var linkingInhibits = this.genericFunction.LinkingBehaviour;
                    // Inhibiting all or trigger on the source stops all forwarding.
                    if (linkingInhibits != GenericFunction.LinkingInhibits.InhibitAll && linkingInhibits != GenericFunction.LinkingInhibits.InhibitTrigger)
                    {
                        // The post-change values are read once and shared by every target.
                        var rawDisplayVal = this.genericFunction.CurrentDisplayValue;
                        var rawUngroupedVal = this.genericFunction.CurrentUngroupedValue;

                        foreach (var linkedInput in linkedInputs)
                        {
                            // Only handle active links
                            if (linkedInput.InputValid != InputValidity.InputValid)
                            {
                                continue;
                            }

                            var target = linkedInput.GenericFunction;
                            var targetInhbiting = target.LinkingBehaviour;

                            // Inhibiting all or respond on a target blocks only that target.
                            if (targetInhbiting != GenericFunction.LinkingInhibits.InhibitAll && targetInhbiting != GenericFunction.LinkingInhibits.InhibitRespond)
                            {
                                var actInp = this.GetLinkedInput(linkedInput, visualizeVal, rawDisplayVal, rawUngroupedVal, rawVal);
                                // This calls the target's generic function, not its Input. The
                                // linking loop above therefore does not run again for the target.
                                target.AssignerInput(actInp);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// By default, displays receive the display value unchanged.
    /// </summary>
    public virtual ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
    {
        traceSource.TraceEvent(TraceEventType.Verbose, 0, "Using default convert to output for {0}", this);
        return currentDisplayVal;
    }

    public abstract ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction);

    /// <summary>
    /// Replay events pass through untouched. For other inputs, the target's own GetLinkedInputValue
    /// decides what it receives.
    /// </summary>
    private ValueEventArgs GetLinkedInput(GenericAssignerFunction linkbuddy, ValueEventArgs activatorPreValue, ValueEventArgs activatorPostDisplayValue, ValueEventArgs activatorPostInternalValue, ValueEventArgs activatorRawValue)
    {
        if (activatorRawValue is AutomationReplayValueEventArgs)
        {
            return activatorRawValue;
        }
        else
        {
            return linkbuddy.GetLinkedInputValue(activatorPreValue, activatorPostDisplayValue, activatorPostInternalValue, activatorRawValue);
        }
    }

    /// <summary>
    /// By default, the new display value is used and the other arguments are ignored.
    /// </summary>
    protected virtual ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
    {
        return inputFunctionNewDisplayValue;
    }

    /// <summary>
    /// Forces a new value for display. While a value is forced, <see cref="Update" /> calls are ignored; forcing <see langword="null" /> ends this.
    /// </summary>
    /// <param name="forcedValue">The new value to use.</param>
    public void ForceDisplay(ValueEventArgs forcedValue)
    {
        // The check is by reference: passing the same object again is a no-op, while an equal but
        // distinct object still refreshes.
        if (!ReferenceEquals(this.forcedDisplayValue, forcedValue))
        {
            this.forcedDisplayValue = forcedValue;
            this.CallUpdateDisplay();
        }
    }

    protected void CallUpdateDisplay()
    {
        var forcedVal = this.forcedDisplayValue;
        if (forcedVal == null)
        {
            this.UpdateDisplay(this.genericFunction.CurrentDisplayValue, this.genericFunction.CurrentUngroupedValue, this.genericFunction.CurrentValue);
        }
        else
        {
            // The forced value passes through LimitOutputValue and fills all three slots.
            var limitedValue = this.genericFunction.LimitOutputValue(forcedVal);
            this.UpdateDisplay(limitedValue, limitedValue, limitedValue);
        }
    }
    /// <summary>
    /// Updates the display with the given values unless a display value is forced.
    /// </summary>
    /// <param name="currentDisplayVal">The current display object.</param>
    /// <param name="currentUngroupedVal">The current raw assigner function object.</param>
    /// <param name="currentVal">The current presentation object.</param>
    public void Update(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
    {
        if (this.forcedDisplayValue == null)
        {
            // Only publish changes when no display value is forced
            this.UpdateDisplay(currentDisplayVal, currentUngroupedVal, currentVal);
        }
    }

    /// <summary>
    /// Converts the provided values for output and sends the result to the displays.
    /// </summary>
    /// <param name="currentDisplayVal">The new value for display.</param>
    /// <param name="currentUngroupedVal">The new value for raw.</param>
    /// <param name="currentVal">The new presentation object.</param>
    protected virtual void UpdateDisplay(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
    {
        var displayVal = this.ConvertToOutput(currentDisplayVal, currentUngroupedVal, currentVal);
        this.SendToDisplays(displayVal);
    }
    #endregion

    #region Helpers

    /// <summary>
    /// Replays only with an automated entity in snap mode, unless a link group blocks actions and
    /// reports empty.
    /// </summary>
    private bool ShouldReplayOnTouch()
    {
        var respond = false;
        var editor = this.GenericFunction.GetAutomatedEntity();
        if (editor != null)
        {
            if (editor.SnapModeCurrentlyActive())
            {
                respond = true;

                lock (this.linkGroupsLock) if (this.linkGroups != null)
                {
                    foreach (var g in this.linkGroups)
                    {
                        if (g.BlocksActions(this, out var empty) && empty)
                        {
                            respond = false;
                            break;
                        }
                    }
                }
            }
        }
        return respond;
    }

    /// <summary>
    /// Requires an automated entity with write-on-touch active.
    /// </summary>
    private bool ShouldWriteOnTouch()
    {
        var suitable = false;
        var editor = this.GenericFunction.GetAutomatedEntity();
        if (editor != null)
        {
            if (editor.WriteOnTouchCurrentlyActive())
            {
                suitable = true;
            }
        }
        return suitable;
    }

    /// <summary>
    /// Runs the full Input path, including touch handling and linking.
    /// </summary>
    public void FakeAssignerInput(ValueEventArgs inputVal)
    {
        this.Input(inputVal);
    }
    #endregion
}
