/*
 * Pairs two immutable values and gives the pair value semantics, so equality, hashing and text all
 * derive from both fields, letting pairs act as dictionary keys.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace GenericFunction
{
    /// <summary>
    ///     Represents a sealed class that holds two type of objects together.
    /// </summary>
    /// <typeparam name="T0">Left side type.</typeparam>
    /// <typeparam name="T1">Right side type.</typeparam>
    internal sealed class StoreSettings<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly T0 nameAvailable;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly T1 versionList;

        [DebuggerHidden]
        public StoreSettings(T0 nameAvailable, T1 versionList)
        {
            this.nameAvailable = nameAvailable;
            this.versionList = versionList;
        }

        public T0 left => nameAvailable;
        public T1 right => versionList;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // A null argument or any other type makes the cast yield null, so the result is false;
            // default comparers treat two null fields as equal.
            StoreSettings<T0, T1> g = value as StoreSettings<T0, T1>;
            return g != null
                   && EqualityComparer<T0>.Default.Equals(nameAvailable, g.nameAvailable)
                   && EqualityComparer<T1>.Default.Equals(versionList, g.versionList);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Unchecked lets the constant product wrap instead of failing compilation; left is
            // mixed in before right, so swapping values usually changes the hash.
            return ((unchecked((-674265753 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(nameAvailable)) * -1521134295) +
                    EqualityComparer<T1>.Default.GetHashCode(versionList));
        }

        [DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print literal braces; a null field prints as nothing, so (1, null)
            // renders "{ left = 1, right =  }".
            return $"{{ left = {( nameAvailable != null ? nameAvailable.ToString() : null )}, right = {( versionList != null ? versionList.ToString() : null )} }}";
        }
    }
}
