/*
 * Immutable pair that stores one TOutputID and one TFirstLog, set once in the constructor and read
 * through domain and index. Both values feed equality, hashing and the text form, so instances
 * built from equal values are treated as the same key in hashed collections and groupings.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace PRIRORA.SolraLor
{
    internal sealed class MemoryOptionsDatabaseEditor<TOutputID, TFirstLog>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOutputID outputID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFirstLog firstLog;
		[DebuggerHidden]
		public MemoryOptionsDatabaseEditor(TOutputID outputID, TFirstLog firstLog)
		{
            this.outputID = outputID;
            this.firstLog = firstLog;
        }
        public TOutputID domain => this.outputID;
        public TFirstLog index => this.firstLog;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // A null argument or an object of a different type or instantiation gives false
            // without comparing values.
            if (!(value is MemoryOptionsDatabaseEditor<TOutputID, TFirstLog> anonymousType))
                return false;
            // Both values must match under their default comparers; two nulls count as equal.
            return EqualityComparer<TOutputID>.Default.Equals(this.outputID, anonymousType.outputID) && EqualityComparer<TFirstLog>.Default.Equals(this.firstLog, anonymousType.firstLog);
        }

        [DebuggerHidden]
        public override int GetHashCode()
		{
			// Folds the first hash onto a fixed seed, scales the sum and adds the second hash;
			// order therefore affects the result.
			return (unchecked(260662638 * -1521134295) + EqualityComparer<TOutputID>.Default.GetHashCode(outputID)) * -1521134295 + EqualityComparer<TFirstLog>.Default.GetHashCode(firstLog);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// Null values print as empty text, e.g. "{ domain = d, index =  }".
			return string.Format(null, "{{ domain = {0}, index = {1} }}", new object[]
			{
				outputID?.ToString(),
				firstLog?.ToString()
			});
		}
	}
}
