/*
 * Immutable pair that stores one TOutputID and one TFirstLog, fixed at construction and read
 * through registeredHostId and snapshottedHost. Both values take part in equality, hashing and the
 * text form, so instances built from equal values are interchangeable as keys in hashed
 * collections.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace PRIRORA.SolraLor
{
    internal sealed class ContextStackDatabaseEditor<TOutputID, TFirstLog>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOutputID outputID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFirstLog firstLog;
		[DebuggerHidden]
		public ContextStackDatabaseEditor(TOutputID outputID, TFirstLog firstLog)
		{
            this.outputID = outputID;
            this.firstLog = firstLog;
        }
        public TOutputID registeredHostId => this.outputID;
        public TFirstLog snapshottedHost => this.firstLog;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Null, other types and other generic instantiations all fail the pattern, so the
            // result is false.
            if (!(value is ContextStackDatabaseEditor<TOutputID, TFirstLog> anonymousType))
                return false;
            // Compares member by member with the default comparers; a null on both sides counts as
            // equal, a null on one side does not.
            return EqualityComparer<TOutputID>.Default.Equals(this.outputID, anonymousType.outputID) && EqualityComparer<TFirstLog>.Default.Equals(this.firstLog, anonymousType.firstLog);
        }

        [DebuggerHidden]
        public override int GetHashCode()
		{
			// The seed is combined with the first value's hash, scaled by the same multiplier and
			// then the second hash is added, so order matters.
			return (unchecked(-1483453944 * -1521134295) + EqualityComparer<TOutputID>.Default.GetHashCode(outputID)) * -1521134295 + EqualityComparer<TFirstLog>.Default.GetHashCode(firstLog);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// Uses the current culture; null values render as empty text, e.g. "{ registeredHostId
			// = 3, snapshottedHost =  }".
			return string.Format(null, "{{ registeredHostId = {0}, snapshottedHost = {1} }}", new object[]
			{
				outputID?.ToString(),
				firstLog?.ToString()
			});
		}
	}
}
