namespace PRIRORA.GenericFunctionLib;

using NetworkTypes;

/// <summary>Class implementing a generic functions for holding a boolean value.</summary>
/// <seealso cref="GenericFunctionLib.GenericFunction" />
public abstract class BoolGenericFunction : GenericFunction
{
    /// <summary>
    /// Subclasses must supply a BoolValueEventArgs. CurrentBoolValue and LocallyOnWithoutGrouping
    /// cast to it and throw InvalidCastException if another value type is held.
    /// </summary>
    protected BoolGenericFunction(BoolValueEventArgs initValue, bool excludeFromLinking = false)
        : base(initValue, excludeFromLinking) { }

    /// <summary>Gets the current boolean local highest level (usually post TAC) value.</summary>
    /// <value>The current boolean local value.</value>
    /// <example><code>switchFunction.CurrentBoolValue.BoolValue</code></example>
    public BoolValueEventArgs CurrentBoolValue => (BoolValueEventArgs)this.CurrentValue;

    /// <summary>Gets the boolean local value and ignores activity from controller groups.</summary>
    /// <value><see langword="true" /> if the “dumb” local value is on, <see langword="false" /> otherwise.</value>
    /// <remarks>Basically <see cref="CurrentBoolValue" /> is assigned from a <see cref="CombinedController">controller group</see>, if on one
    /// of the double members the value is set, it takes this very same value. <see cref="LocallyOnWithoutGrouping" /> on the other side takes
    /// only the “raw” value. Thus this value should be used for any cross-group logic, like if outputs are being switched by a controller group.</remarks>
    /// <example><code>switchFunction.LocallyOnWithoutGrouping.BoolValue</code></example>
    public bool LocallyOnWithoutGrouping => ((BoolValueEventArgs)this.CurrentUngroupedValue).BoolValue;
}
