namespace PRIRORA.GenericFunctionLib;

using NetworkTypes;

/// <summary>
/// Class for an action linkable version of a <see cref="SwitchGenericAssignerFunction"/>.
/// </summary>
public class ActionLinkableSwitchGenericAssignerFunction : SwitchGenericAssignerFunction, IActionLinkable

{
    /// <summary>Initializes a new instance of the <see cref="ActionLinkableSwitchGenericAssignerFunction" /> class.</summary>
    /// <param name="functionId">The <see cref="FunctionId" /> identifying this function.</param>
    /// <param name="legends">The predefined legends for this function.</param>
    /// <param name="genFunc">The corresponding generic function.</param>
    public ActionLinkableSwitchGenericAssignerFunction(FunctionId functionId, string[] legends, GenericFunction genFunc)
        : base(functionId, legends, genFunc)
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
    /// Forwards the switch result to the partner's generic function unless the base asked to ignore
    /// the action. With no partner set, this behaves like the plain switch.
    /// </summary>
    public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
    {
        var action = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);

        if (!ignoreAction)
        {
            (this.LinkedPartner as GenericAssignerFunction)?.GenericFunction.SetValue(action, false, FunctionNewValueOrigin.Unknown);
        }

        return action;
    }
}
