/*
 * Immutable pair that stores one TOutputID and one TFirstLog, set once and exposed as domain and
 * signalCarrier. Equality, hash code and string output all use both values, so two instances with
 * equal contents act as one key in sets, dictionaries and groupings.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace PRIRORA.SolraLor
{
    internal sealed class StreamStreamDatabaseEditor<TOutputID, TFirstLog>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOutputID outputID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFirstLog firstLog;
		[DebuggerHidden]
		public StreamStreamDatabaseEditor(TOutputID outputID, TFirstLog firstLog)
		{
            this.outputID = outputID;
            this.firstLog = firstLog;
        }
        public TOutputID domain => this.outputID;
        public TFirstLog signalCarrier => this.firstLog;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Returns false for null and for anything that is not this exact generic
            // instantiation.
            if (!(value is StreamStreamDatabaseEditor<TOutputID, TFirstLog> anonymousType))
                return false;
            // Both values must match under their default comparers; null on both sides counts as
            // equal.
            return EqualityComparer<TOutputID>.Default.Equals(this.outputID, anonymousType.outputID) && EqualityComparer<TFirstLog>.Default.Equals(this.firstLog, anonymousType.firstLog);
        }

        [DebuggerHidden]
        public override int GetHashCode()
		{
			// A fixed seed absorbs the first hash, is multiplied again and gets the second hash
			// added, so value order matters.
			return (unchecked(-306684258 * -1521134295) + EqualityComparer<TOutputID>.Default.GetHashCode(outputID)) * -1521134295 + EqualityComparer<TFirstLog>.Default.GetHashCode(firstLog);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// Null values render as nothing, e.g. "{ domain = d, signalCarrier =  }"; doubled
			// braces print literally.
			return string.Format(null, "{{ domain = {0}, signalCarrier = {1} }}", new object[]
			{
				outputID?.ToString(),
				firstLog?.ToString()
			});
		}
	}
}
