/*
 * Immutable pair that stores one TOutputID and one TFirstLog, fixed at construction and exposed as
 * sequenceNumber and isValid. Equality, hashing and the text form all use both values, so two
 * instances holding equal values act as one key in sets, dictionaries and groupings.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace PRIRORA.SolraLor
{
    internal sealed class IconQueueDatabaseEditor<TOutputID, TFirstLog>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOutputID outputID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFirstLog firstLog;
		[DebuggerHidden]
		public IconQueueDatabaseEditor(TOutputID outputID, TFirstLog firstLog)
		{
            this.outputID = outputID;
            this.firstLog = firstLog;
        }
        public TOutputID sequenceNumber => this.outputID;
        public TFirstLog isValid => this.firstLog;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Null and any object of another type or generic instantiation fail the pattern and
            // give false.
            if (!(value is IconQueueDatabaseEditor<TOutputID, TFirstLog> anonymousType))
                return false;
            // Compares each stored value with its default comparer; both must match, and two nulls
            // are treated as equal.
            return EqualityComparer<TOutputID>.Default.Equals(this.outputID, anonymousType.outputID) && EqualityComparer<TFirstLog>.Default.Equals(this.firstLog, anonymousType.firstLog);
        }

        [DebuggerHidden]
        public override int GetHashCode()
		{
			// Mixes the first value's hash into a fixed seed, multiplies, then adds the second
			// hash, so equal pairs always hash alike.
			return (unchecked(355390036 * -1521134295) + EqualityComparer<TOutputID>.Default.GetHashCode(outputID)) * -1521134295 + EqualityComparer<TFirstLog>.Default.GetHashCode(firstLog);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// Literal braces come from the doubled braces; a null value prints as empty, e.g. "{
			// sequenceNumber = 7, isValid =  }".
			return string.Format(null, "{{ sequenceNumber = {0}, isValid = {1} }}", new object[]
			{
				outputID?.ToString(),
				firstLog?.ToString()
			});
		}
	}
}
