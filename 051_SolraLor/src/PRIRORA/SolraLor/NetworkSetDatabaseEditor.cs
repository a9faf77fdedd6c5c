/*
 * Immutable pair that stores one TOutputID and one TFirstLog, assigned at construction and exposed
 * as Id and Domain. Equality, hash code and string output use both values, so two instances
 * holding equal values behave as one key in sets, dictionaries and grouping operations.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace PRIRORA.SolraLor
{
    internal sealed class NetworkSetDatabaseEditor<TOutputID, TFirstLog>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOutputID outputID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFirstLog firstLog;
		[DebuggerHidden]
		public NetworkSetDatabaseEditor(TOutputID outputID, TFirstLog firstLog)
		{
            this.outputID = outputID;
            this.firstLog = firstLog;
        }
        public TOutputID Id => this.outputID;
        public TFirstLog Domain => this.firstLog;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Returns false for null and for any object that is not this exact generic
            // instantiation.
            if (!(value is NetworkSetDatabaseEditor<TOutputID, TFirstLog> anonymousType))
                return false;
            // True only if each value equals its counterpart under the default comparer, with two
            // nulls counted as equal.
            return EqualityComparer<TOutputID>.Default.Equals(this.outputID, anonymousType.outputID) && EqualityComparer<TFirstLog>.Default.Equals(this.firstLog, anonymousType.firstLog);
        }

        [DebuggerHidden]
        public override int GetHashCode()
		{
			// Combines a fixed seed with the first hash, multiplies, then adds the second, so
			// equal pairs share a hash.
			return (unchecked(1734999787 * -1521134295) + EqualityComparer<TOutputID>.Default.GetHashCode(outputID)) * -1521134295 + EqualityComparer<TFirstLog>.Default.GetHashCode(firstLog);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// Doubled braces give literal braces; a null value is printed as nothing, e.g. "{ Id =
			// 4, Domain =  }".
			return string.Format(null, "{{ Id = {0}, Domain = {1} }}", new object[]
			{
				outputID?.ToString(),
				firstLog?.ToString()
			});
		}
	}
}
