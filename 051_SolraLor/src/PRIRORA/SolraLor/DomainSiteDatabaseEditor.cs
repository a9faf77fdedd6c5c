/*
 * Immutable pair that holds one TOutputID and one TFirstLog, set in the constructor and read via
 * transparentIdentifier and reverseMappedAddress. Equality, hash code and string output are all
 * computed from both values, so two instances with equal contents collapse to one entry in a set
 * or dictionary and group together in queries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
namespace PRIRORA.SolraLor
{
    internal sealed class DomainSiteDatabaseEditor<TOutputID, TFirstLog>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TOutputID outputID;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFirstLog firstLog;
		[DebuggerHidden]
		public DomainSiteDatabaseEditor(TOutputID outputID, TFirstLog firstLog)
		{
            this.outputID = outputID;
            this.firstLog = firstLog;
        }
        public TOutputID transparentIdentifier => this.outputID;
        public TFirstLog reverseMappedAddress => this.firstLog;

        [DebuggerHidden]
        public override bool Equals(object value)
        {
            // The pattern fails for null and for any other type, returning false before any value
            // is compared.
            if (!(value is DomainSiteDatabaseEditor<TOutputID, TFirstLog> anonymousType))
                return false;
            // Both stored values must be equal under EqualityComparer.Default; two nulls count as
            // a match.
            return EqualityComparer<TOutputID>.Default.Equals(this.outputID, anonymousType.outputID) && EqualityComparer<TFirstLog>.Default.Equals(this.firstLog, anonymousType.firstLog);
        }

        [DebuggerHidden]
        public override int GetHashCode()
		{
			// Starts from a fixed seed, mixes in the first hash, multiplies, then adds the second,
			// so swapping the two values normally changes the result.
			return (unchecked(-1605070860 * -1521134295) + EqualityComparer<TOutputID>.Default.GetHashCode(outputID)) * -1521134295 + EqualityComparer<TFirstLog>.Default.GetHashCode(firstLog);
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// The doubled braces are escapes for literal braces, and a null value prints as an
			// empty slot.
			return string.Format(null, "{{ <>h__TransparentIdentifier0 = {0}, reverseMappedAddress = {1} }}", new object[]
			{
				outputID?.ToString(),
				firstLog?.ToString()
			});
		}
	}
}
