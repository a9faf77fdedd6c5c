/*
 * Immutable generic pair with value equality: behaviour and value are set once by the constructor
 * and are used together for Equals, GetHashCode and ToString. TreeNodeStream uses it to carry one
 * ConnectionOptions with its enum member between its Zip and ToDictionary steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace IODevice
{
	/// <summary>
	/// Represent a pairing of a <see cref="ConnectionOptions"/> and <see cref="Enum"/> value as produced by
	/// <see cref="TreeNodeStream"/>.
	/// </summary>
	/// <seealso cref="TreeNodeStream"/>
	internal sealed class ControlInvoker<TBehaviour, TValue>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TBehaviour results;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TValue expectedResults;

		[DebuggerHidden]
		public ControlInvoker(TBehaviour results, TValue expectedResults)
		{
			this.results = results;
			this.expectedResults = expectedResults;
		}

		public TBehaviour behaviour {
			get {
				return results;
			}
		}

		public TValue value {
			get {
				return expectedResults;
			}
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return "{ behaviour = " + results + ", value = " + expectedResults + " }";
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			// A null argument or a pair with other type arguments fails the as-cast, so the result
			// is false.
			var that = value as ControlInvoker<TBehaviour, TValue>;
			return that != null &&
				EqualityComparer<TBehaviour>.Default.Equals(results, that.results) &&
				EqualityComparer<TValue>.Default.Equals(expectedResults, that.expectedResults);
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			var hashCode = -1481948688;
			// The default comparers hash null components without throwing, so pairs holding null
			// still hash and compare consistently.
			hashCode = hashCode * -1521134295 + EqualityComparer<TBehaviour>.Default.GetHashCode(results);
			hashCode = hashCode * -1521134295 + EqualityComparer<TValue>.Default.GetHashCode(expectedResults);
			return hashCode;
		}
	}
}
