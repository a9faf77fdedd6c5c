/*
 * Immutable pair that stores one TOutputID and one TFirstLog, set once by the constructor and
 * exposed as groupingId and domain. Equality, hashing and text output all use both values, so two
 * instances built from equal values act as one key in sets, dictionaries and groupings.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace PRIRORA.SolraLor
{
    internal sealed class ContextContextDatabaseEditor<TOutputID, TFirstLog>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOutputID outputID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFirstLog firstLog;
		[DebuggerHidden]
		public ContextContextDatabaseEditor(TOutputID outputID, TFirstLog firstLog)
		{
            this.outputID = outputID;
            this.firstLog = firstLog;
        }
        public TOutputID groupingId => this.outputID;
        public TFirstLog domain => this.firstLog;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // A null argument, or an object of any other type or generic instantiation, fails the
            // pattern and yields false.
            if (!(value is ContextContextDatabaseEditor<TOutputID, TFirstLog> anonymousType))
                return false;
            // Both values must match under their default comparers, which treat two nulls as
            // equal.
            return EqualityComparer<TOutputID>.Default.Equals(this.outputID, anonymousType.outputID) && EqualityComparer<TFirstLog>.Default.Equals(this.firstLog, anonymousType.firstLog);
        }

        [DebuggerHidden]
        public override int GetHashCode()
		{
			// Folds the first value's hash onto a fixed seed, multiplies again and adds the
			// second, so equal pairs hash alike while swapped values usually differ.
			return (unchecked(-479543836 * -1521134295) + EqualityComparer<TOutputID>.Default.GetHashCode(outputID)) * -1521134295 + EqualityComparer<TFirstLog>.Default.GetHashCode(firstLog);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// Doubled braces print literal braces; a null value prints as nothing, e.g. "{
			// groupingId = 5, domain =  }".
			return string.Format(null, "{{ groupingId = {0}, domain = {1} }}", new object[]
			{
				outputID?.ToString(),
				firstLog?.ToString()
			});
		}
	}
}
