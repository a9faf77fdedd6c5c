using System;
using System.Collections.Generic;

namespace TempestDante
{
    /// <summary>
    /// Encapsulates a (potentially null) object reference and (potentially null) object reference as a single value-type instance (e.g. for use as a dictionary key).
    /// </summary>
    /// <typeparam name="T0">
    /// Type of the first referenced object.
    /// </typeparam>
    /// <typeparam name="T1">
    /// Type of the second referenced object.
    /// </typeparam>
    sealed class ReferencePair<T0, T1>
    {
        /// <summary>
        /// Exposed under these names so filter queries can read the environment and its filter set
        /// from one pair.
        /// </summary>
        public T0 environment { get { return this.environmentValue; } }
        public T1 nodeFilters { get { return this.nodeFiltersValue; } }

	    [System.Diagnostics.DebuggerHidden()]
        public ReferencePair(T0 environmentValue, T1 nodeFiltersValue)
	    {
		    this.environmentValue = environmentValue;
            this.nodeFiltersValue = nodeFiltersValue;
        }

	    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        readonly T0 environmentValue;
	    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        readonly T1 nodeFiltersValue;

        [System.Diagnostics.DebuggerHidden()]
        public override Boolean Equals(Object value)
	    {
		    var otherAsReferencePair = value as ReferencePair<T0, T1>;

		    // Two pairs are equal only when both members compare equal under the default comparer,
		    // so null members match each other.
		    return otherAsReferencePair != null
			    && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(this.environmentValue, otherAsReferencePair.environmentValue)
                && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(this.nodeFiltersValue, otherAsReferencePair.nodeFiltersValue);
        }

        [System.Diagnostics.DebuggerHidden()]
        public override Int32 GetHashCode()
	    {
		    // Seed-and-multiply hash over both members; a null member hashes to zero under the
		    // default comparer, so pairs with nulls still hash without throwing.
		    Int32 returnValueBuilder = 152760140;
		    returnValueBuilder = returnValueBuilder * -1521134295 + EqualityComparer<T0>.Default.GetHashCode(this.environmentValue);
		    returnValueBuilder = returnValueBuilder * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.nodeFiltersValue);
		    return returnValueBuilder;
	    }

	    [System.Diagnostics.DebuggerHidden()]
	    public override String ToString()
	    {
		    // Passing a null provider formats with the current culture; doubled braces print
		    // literal braces around the member list.
		    return String.Format(null, "{{ environment = {0}, nodeFilters = {1} }}", this.environmentValue, this.nodeFiltersValue);
	    }
    }
}
