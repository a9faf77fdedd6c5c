/*
 * Immutable pair that stores one TOutputID and one TFirstLog, assigned once and exposed as pair
 * and mappedAddress. Equality, hashing and ToString all depend on both values, so two instances
 * with equal contents behave as the same key in sets, dictionaries and groupings.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace PRIRORA.SolraLor
{
    internal sealed class SolutionTableDatabaseEditor<TOutputID, TFirstLog>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOutputID outputID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFirstLog firstLog;
		[DebuggerHidden]
		public SolutionTableDatabaseEditor(TOutputID outputID, TFirstLog firstLog)
		{
            this.outputID = outputID;
            this.firstLog = firstLog;
        }
        public TOutputID pair => this.outputID;
        public TFirstLog mappedAddress => this.firstLog;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // Null and objects of any other type or instantiation fail the pattern and return
            // false.
            if (!(value is SolutionTableDatabaseEditor<TOutputID, TFirstLog> anonymousType))
                return false;
            // Both values must be equal under their default comparers; a null on each side is a
            // match.
            return EqualityComparer<TOutputID>.Default.Equals(this.outputID, anonymousType.outputID) && EqualityComparer<TFirstLog>.Default.Equals(this.firstLog, anonymousType.firstLog);
        }

        [DebuggerHidden]
        public override int GetHashCode()
		{
			// Starts from a fixed seed, adds the first hash, multiplies, then adds the second
			// hash; overflow wraps.
			return (unchecked(-1041083611 * -1521134295) + EqualityComparer<TOutputID>.Default.GetHashCode(outputID)) * -1521134295 + EqualityComparer<TFirstLog>.Default.GetHashCode(firstLog);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// Null values print as nothing, e.g. "{ pair = p, mappedAddress =  }", and doubled
			// braces become literal ones.
			return string.Format(null, "{{ pair = {0}, mappedAddress = {1} }}", new object[]
			{
				outputID?.ToString(),
				firstLog?.ToString()
			});
		}
	}
}
