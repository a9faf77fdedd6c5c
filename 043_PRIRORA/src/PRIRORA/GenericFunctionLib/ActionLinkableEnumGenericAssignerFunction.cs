namespace PRIRORA.GenericFunctionLib;

using System;
using NetworkTypes;

/// <summary>
/// An action-linkable specific version of <see cref="EnumGenericAssignerFunction{TEnum}" />.
/// </summary>
/// <typeparam name="TEnum">Enum type expected as a value of the <see cref="GenericFunction" />.</typeparam>
/// <seealso cref="EnumGenericAssignerFunction{TEnum}" />
/// <seealso cref="IActionLinkable" />
public class ActionLinkableEnumGenericAssignerFunction<TEnum> : EnumGenericAssignerFunction<TEnum>, IActionLinkable
    where TEnum : struct
{
    /// <summary>
    /// Set in pairs by ActionLink.LinkWith and cleared by Unlink. Null means unlinked.
    /// </summary>
    private GenericAssignerFunction linkedPartner;

    /// <summary>Initializes a new instance of the <see cref="ActionLinkableEnumGenericAssignerFunction{TEnum}" /> class.</summary>
    /// <param name="functionId">The <see cref="FunctionId" /> identifying this function.</param>
    /// <param name="legends">The predefined legends for this function.</param>
    /// <param name="genFunc">The generic function linked to this assigner function.</param>
    /// <param name="displayAs">How to display this function.</param>
    public ActionLinkableEnumGenericAssignerFunction(FunctionId functionId, string[] legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.DisplayAsEnum)
        : base(functionId, legends, genFunc, displayAs)
    {
    }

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
    /// After the base action, mirrors the result into the partner's generic function unless the
    /// action was ignored. With no partner, nothing is forwarded. The result is still returned
    /// unchanged for this function's own use.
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
