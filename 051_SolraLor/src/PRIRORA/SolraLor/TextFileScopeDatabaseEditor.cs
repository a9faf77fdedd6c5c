/*
 * Immutable pair that stores one TOutputID and one TFirstLog, fixed at construction and read via
 * groupingId and groupable. Both values drive equality, hashing and the text form, so instances
 * built from equal values are treated as one key in hashed collections and groupings.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace PRIRORA.SolraLor
{
    internal sealed class TextFileScopeDatabaseEditor<TOutputID, TFirstLog>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOutputID outputID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFirstLog firstLog;
		[DebuggerHidden]
		public TextFileScopeDatabaseEditor(TOutputID outputID, TFirstLog firstLog)
		{
            this.outputID = outputID;
            this.firstLog = firstLog;
        }
        public TOutputID groupingId => this.outputID;
        public TFirstLog groupable => this.firstLog;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // The pattern fails for null and for any other type or instantiation, so the method
            // returns false.
            if (!(value is TextFileScopeDatabaseEditor<TOutputID, TFirstLog> anonymousType))
                return false;
            // True only when each value equals its counterpart under its default comparer; two
            // nulls match.
            return EqualityComparer<TOutputID>.Default.Equals(this.outputID, anonymousType.outputID) && EqualityComparer<TFirstLog>.Default.Equals(this.firstLog, anonymousType.firstLog);
        }

        [DebuggerHidden]
        public override int GetHashCode()
		{
			// Adds the first hash to a scaled fixed seed, multiplies again and adds the second
			// hash, so equal pairs hash alike.
			return (unchecked(-1944608649 * -1521134295) + EqualityComparer<TOutputID>.Default.GetHashCode(outputID)) * -1521134295 + EqualityComparer<TFirstLog>.Default.GetHashCode(firstLog);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// A null value prints as empty text, e.g. "{ groupingId = g, groupable =  }".
			return string.Format(null, "{{ groupingId = {0}, groupable = {1} }}", new object[]
			{
				outputID?.ToString(),
				firstLog?.ToString()
			});
		}
	}
}
