/*
 * Immutable pair that stores one TOutputID and one TFirstLog, fixed in the constructor and read
 * through orderedComponentSet and io. Both values take part in equality, hashing and the text
 * form, so instances built from equal values count as one key in hashed collections and in
 * grouping queries.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace PRIRORA.SolraLor
{
    internal sealed class StreamCollectionDatabaseEditor<TOutputID, TFirstLog>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOutputID outputID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFirstLog firstLog;
		[DebuggerHidden]
		public StreamCollectionDatabaseEditor(TOutputID outputID, TFirstLog firstLog)
		{
            this.outputID = outputID;
            this.firstLog = firstLog;
        }
        public TOutputID orderedComponentSet => this.outputID;
        public TFirstLog io => this.firstLog;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // A null argument, another type or another generic instantiation all fail the pattern
            // and give false.
            if (!(value is StreamCollectionDatabaseEditor<TOutputID, TFirstLog> anonymousType))
                return false;
            // Compares both stored values with their default comparers, which also treat two nulls
            // as equal.
            return EqualityComparer<TOutputID>.Default.Equals(this.outputID, anonymousType.outputID) && EqualityComparer<TFirstLog>.Default.Equals(this.firstLog, anonymousType.firstLog);
        }

        [DebuggerHidden]
        public override int GetHashCode()
		{
			// Folds the first hash into a fixed seed, multiplies the sum, then adds the second
			// hash, so equal pairs always hash the same.
			return (unchecked(-268448422 * -1521134295) + EqualityComparer<TOutputID>.Default.GetHashCode(outputID)) * -1521134295 + EqualityComparer<TFirstLog>.Default.GetHashCode(firstLog);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// A null value prints as empty text, e.g. "{ orderedComponentSet = s, io =  }".
			return string.Format(null, "{{ orderedComponentSet = {0}, io = {1} }}", new object[]
			{
				outputID?.ToString(),
				firstLog?.ToString()
			});
		}
	}
}
