/*
 * Immutable generic pair with value equality. It keeps the factory and matches given to the
 * constructor, exposes them read-only, and compares, hashes and prints by both, so two pairs with
 * equal components act as the same key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace IODevice
{
	/// <summary>
	/// Represent a pairing of a factory and its matches.
	/// </summary>
	internal sealed class ActivityQueue<TFactory, TMatches>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TFactory results;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TMatches expectedResults;

		[DebuggerHidden]
		public ActivityQueue(TFactory results, TMatches expectedResults)
		{
			this.results = results;
			this.expectedResults = expectedResults;
		}

		public TFactory factory {
			get {
				return results;
			}
		}

		public TMatches matches {
			get {
				return expectedResults;
			}
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return "{ factory = " + results + ", matches = " + expectedResults + " }";
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			// The as-cast yields null for null or for a pair with other type arguments, so Equals
			// returns false in those cases.
			var that = value as ActivityQueue<TFactory, TMatches>;
			return that != null &&
				EqualityComparer<TFactory>.Default.Equals(results, that.results) &&
				EqualityComparer<TMatches>.Default.Equals(expectedResults, that.expectedResults);
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			var hashCode = 1732099097;
			// Each component hash is added after multiplying the running value, so the order of
			// the two components affects the result.
			hashCode = hashCode * -1521134295 + EqualityComparer<TFactory>.Default.GetHashCode(results);
			hashCode = hashCode * -1521134295 + EqualityComparer<TMatches>.Default.GetHashCode(expectedResults);
			return hashCode;
		}
	}
}
