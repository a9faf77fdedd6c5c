namespace PRIRORA.GenericFunctionLib;

using NetworkTypes;

/// <summary>
/// An action-linkable specific version of <see cref="KnobGenericAssignerFunction" />.
/// </summary>
/// <seealso cref="KnobGenericAssignerFunction" />
/// <seealso cref="IActionLinkable" />
public class ActionLinkableKnobGenericAssignerFunction : KnobGenericAssignerFunction, IActionLinkable
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ActionLinkableKnobGenericAssignerFunction"/> class.
    /// </summary>
    /// <param name="functionId">The <see cref="FunctionId" /> identifying this function.</param>
    /// <param name="displayAs">How to display this function.</param>
    /// <param name="legends">The predefined legends for this function.</param>
    /// <param name="genFunc">The generic function associated with this function.</param>
    /// <param name="inverted">if set to <see langword="true" /> if the knob is inverted.</param>
    /// <param name="scale">The <see cref="ScaleType">scale</see> of the knob.</param>
    /// <param name="travelMultiplier">Travel multiplier.</param>
    /// <param name="displayUnits">The display units for this function used in an <seealso cref="IMultipleDisplayedAssignerFunction" />.</param>
    public ActionLinkableKnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends, RealGenericFunction genFunc, bool inverted = false, ScaleType scale = ScaleType.Linear, double travelMultiplier = 1, DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown)
        : base(functionId, displayAs, legends, genFunc, inverted, scale, double.NaN, double.NaN, travelMultiplier, displayUnits, KnobGenericAssignerFunction.LinkBehaviour.Auto, false, false)
    {
    }

    /// <summary>
    /// Set in pairs by ActionLink.LinkWith and cleared by Unlink. Null means unlinked.
    /// </summary>
    private GenericAssignerFunction linkedPartner;

    /// <summary>
    /// Gets or sets the linked <see cref="GenericFunction"/> through this instance.
    /// </summary>
    /// <value>
    /// The linked linked <see cref="GenericFunction"/>.
    /// </value>
    public GenericAssignerFunction LinkedPartner
    {
        get { return this.linkedPartner; }
        set { this.linkedPartner = value; }
    }

    /// <summary>
    /// After the base knob action, copies the resulting value into the linked partner's generic
    /// function. An ignored action is not forwarded. Because the partner gets SetValue directly,
    /// its own assigner action does not run. The partner's own link handling therefore never sends
    /// the value back here. The returned value is the one computed by the base.
    /// </summary>
    public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
    {
        var result = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);

        if (!ignoreAction)
        {
            (this.LinkedPartner as GenericAssignerFunction)?.GenericFunction.SetValue(result, false, FunctionNewValueOrigin.Unknown);
        }

        return result;
    }
}
