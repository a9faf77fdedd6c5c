/*
 * Immutable pair that stores one TOutputID and one TFirstLog, fixed at construction and read via
 * component and formatLabel. Both values decide equality, hashing and the text form, so instances
 * made from equal values act as a single key in hashed collections and groupings.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace PRIRORA.SolraLor
{
    internal sealed class NodeConverterDatabaseEditor<TOutputID, TFirstLog>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOutputID outputID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFirstLog firstLog;
		[DebuggerHidden]
		public NodeConverterDatabaseEditor(TOutputID outputID, TFirstLog firstLog)
		{
            this.outputID = outputID;
            this.firstLog = firstLog;
        }
        public TOutputID component => this.outputID;
        public TFirstLog formatLabel => this.firstLog;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // The pattern fails for null and for any other type or generic instantiation, giving
            // false.
            if (!(value is NodeConverterDatabaseEditor<TOutputID, TFirstLog> anonymousType))
                return false;
            // Each value is compared with its default comparer; both must match, and null equals
            // null.
            return EqualityComparer<TOutputID>.Default.Equals(this.outputID, anonymousType.outputID) && EqualityComparer<TFirstLog>.Default.Equals(this.firstLog, anonymousType.firstLog);
        }

        [DebuggerHidden]
        public override int GetHashCode()
		{
			// The first hash is mixed into a fixed seed, the sum is multiplied and the second hash
			// added, so swapping values usually changes it.
			return (unchecked(-1311562358 * -1521134295) + EqualityComparer<TOutputID>.Default.GetHashCode(outputID)) * -1521134295 + EqualityComparer<TFirstLog>.Default.GetHashCode(firstLog);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// A null value renders as empty text, e.g. "{ component = c, formatLabel =  }".
			return string.Format(null, "{{ component = {0}, formatLabel = {1} }}", new object[]
			{
				outputID?.ToString(),
				firstLog?.ToString()
			});
		}
	}
}
