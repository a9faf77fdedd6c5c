using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace IODevice
{
	/// <summary>
	/// Represent a pairing of a string representation and an associated value.
	/// </summary>
	internal sealed class GroupScope<TString, TIntegrity>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TString results;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TIntegrity expectedResults;

		/// <summary>
		/// Immutable pair of a text form and a value, compared by both members.
		/// </summary>
		[DebuggerHidden]
		public GroupScope(TString results, TIntegrity expectedResults)
		{
			this.results = results;
			this.expectedResults = expectedResults;
		}

		public TString asString {
			get {
				return results;
			}
		}

		public TIntegrity integrity {
			get {
				return expectedResults;
			}
		}

		[DebuggerHidden]
		public override string ToString()
		{
			// Null members print as empty text.
			return "{ asString = " + results + ", integrity = " + expectedResults + " }";
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			// Needs the same generic arguments and both members equal by default comparers.
			var that = value as GroupScope<TString, TIntegrity>;
			return that != null &&
				EqualityComparer<TString>.Default.Equals(results, that.results) &&
				EqualityComparer<TIntegrity>.Default.Equals(expectedResults, that.expectedResults);
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			// Multiply-and-add hash of both members; overflow wraps under unchecked arithmetic.
			var hashCode = 1971203086;
			hashCode = hashCode * -1521134295 + EqualityComparer<TString>.Default.GetHashCode(results);
			hashCode = hashCode * -1521134295 + EqualityComparer<TIntegrity>.Default.GetHashCode(expectedResults);
			return hashCode;
		}
	}
}
