namespace PRIRORA.GenericFunctionLib;

using AssignerLib;
using NetworkTypes;

/// <summary>Class implementing a generic functions for holding a <see cref="PRIRORA.NetworkTypes.FunctionId">FunctionId</see> value.</summary>
/// <seealso cref="GenericFunctionLib.GenericFunction" />
public abstract class FunctionIdGenericFunction : GenericFunction
{
    /// <summary>
    /// One shared instance, so every user gets the same object.
    /// </summary>
    public static readonly FunctionIdValueEventArgs NoFunctionValue = new(CommonFunctionIds.NoFunctionId); 

    /// <summary>
    /// Always passes false, so these functions cannot opt out of linking.
    /// </summary>
    protected FunctionIdGenericFunction(FunctionIdValueEventArgs initValue)
        : base(initValue, false) { }

    /// <summary>Gets the current <see cref="PRIRORA.NetworkTypes.FunctionId">FunctionId</see> highest level (usually post TAC) value.</summary>
    /// <value>The current <see cref="PRIRORA.NetworkTypes.FunctionId">FunctionId</see> value.</value>
    public FunctionId CurrentFunctionIdValue => ((FunctionIdValueEventArgs)this.CurrentValue).FunctionId;
}
