/*
 * Immutable pair that stores one TOutputID and one TFirstLog, assigned once and read back through
 * groupableDomain and data. Both values drive equality, hashing and ToString, so instances built
 * from equal values behave as a single key in hashed collections and groupings.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace PRIRORA.SolraLor
{
    internal sealed class FileHelperDatabaseEditor<TOutputID, TFirstLog>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOutputID outputID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFirstLog firstLog;
		[DebuggerHidden]
		public FileHelperDatabaseEditor(TOutputID outputID, TFirstLog firstLog)
		{
            this.outputID = outputID;
            this.firstLog = firstLog;
        }
        public TOutputID groupableDomain => this.outputID;
        public TFirstLog data => this.firstLog;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Returns false at once for null or for an object that is not this exact generic
            // instantiation.
            if (!(value is FileHelperDatabaseEditor<TOutputID, TFirstLog> anonymousType))
                return false;
            // The result is true only when both values match under their default comparers; nulls
            // on both sides match.
            return EqualityComparer<TOutputID>.Default.Equals(this.outputID, anonymousType.outputID) && EqualityComparer<TFirstLog>.Default.Equals(this.firstLog, anonymousType.firstLog);
        }

        [DebuggerHidden]
        public override int GetHashCode()
		{
			// The first hash is added to a scaled seed, the sum is scaled again and the second
			// hash is added; overflow wraps.
			return (unchecked(-335231645 * -1521134295) + EqualityComparer<TOutputID>.Default.GetHashCode(outputID)) * -1521134295 + EqualityComparer<TFirstLog>.Default.GetHashCode(firstLog);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// Null values become empty text, e.g. "{ groupableDomain = a, data =  }".
			return string.Format(null, "{{ groupableDomain = {0}, data = {1} }}", new object[]
			{
				outputID?.ToString(),
				firstLog?.ToString()
			});
		}
	}
}
