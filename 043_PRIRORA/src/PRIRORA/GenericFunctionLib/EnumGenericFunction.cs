/*
 * Holds an enum value that can be limited to a fixed set of entries. The constructor copies the
 * allowed entries; RestrictValue passes every value when none were given, keeps allowed values and
 * swaps disallowed ones for InitValue.
 */
namespace PRIRORA.GenericFunctionLib;

using System;
using System.Collections.Generic;
using System.Linq;
using NetworkTypes;

/// <summary>Class implementing a generic functions for holding a enum value.</summary>
/// <typeparam name="TEnum">Enum type of the <see cref="CurrentEnumValue" />.</typeparam>
/// <seealso cref="GenericFunctionLib.GenericFunction" />
public abstract class EnumGenericFunction<TEnum> : GenericFunction
    where TEnum : struct
{
    protected EnumGenericFunction(EnumValueEventArgs<TEnum> initValue, IEnumerable<TEnum> validEntries = null, bool excludeFromLinking = false)
        : base(initValue, excludeFromLinking)
    {
        if (validEntries != null)
        {
            // ToArray takes a snapshot, so later changes to the caller's sequence have no effect;
            // an empty sequence gives an empty array that rejects every value.
            this.validEntries = validEntries.ToArray();
        }
    }

    #region Fields
    private readonly TEnum[] validEntries;
    #endregion

    #region Properties
    protected internal TEnum[] ValidEntries
    {
        get { return this.validEntries; }
    }
    #endregion

    #region Methods
    /// <summary>Gets the current enum local value.</summary>
    /// <value>The current enum local value.</value>
    /// <example><code>levelFunction.CurrentEnumValue.EnumValue</code></example>
    public EnumValueEventArgs<TEnum> CurrentEnumValue => (EnumValueEventArgs<TEnum>)this.CurrentValue;

    protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
    {
        if (this.validEntries == null)
        {
            return requestedVal;
        }
        else if (requestedVal is EnumValueEventArgs<TEnum> key)
        {
            // With valid entries {A, B} and InitValue A, requesting C yields A rather than an
            // error.
            return this.validEntries.Contains(key.EnumValue) ? requestedVal : this.InitValue;
        }
        throw new ArgumentException($"{nameof(requestedVal)} isn't an appropriate {nameof(EnumValueEventArgs<TEnum>)}. Can't check if it needs to be restricted.");
    }
    #endregion
}
