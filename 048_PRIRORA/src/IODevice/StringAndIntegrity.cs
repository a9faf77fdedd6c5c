/*
 * Immutable generic pair of a string form and an integrity value, both fixed at construction.
 * Equality, hashing and ToString all use both components, so equal pairs can serve as dictionary
 * or set keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace IODevice
{
	/// <summary>
	/// Represent a pairing of a string representation and an associated value.
	/// </summary>
	internal sealed class StringAndIntegrity<TString, TIntegrity>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TString asStringValue;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly TIntegrity integrityValue;

		[DebuggerHidden]
		public StringAndIntegrity(TString asString, TIntegrity integrity)
		{
			this.asStringValue = asString;
			this.integrityValue = integrity;
		}

		public TString asString {
			get {
				return asStringValue;
			}
		}

		public TIntegrity integrity {
			get {
				return integrityValue;
			}
		}

		[DebuggerHidden]
		public override string ToString()
		{
			return "{ asString = " + asStringValue + ", integrity = " + integrityValue + " }";
		}

		[DebuggerHidden]
		public override bool Equals(object value)
		{
			// The as-cast returns null for null or mismatched type arguments, making Equals false;
			// otherwise both fields must match under their default comparers.
			var that = value as StringAndIntegrity<TString, TIntegrity>;
			return that != null &&
				EqualityComparer<TString>.Default.Equals(asStringValue, that.asStringValue) &&
				EqualityComparer<TIntegrity>.Default.Equals(integrityValue, that.integrityValue);
		}

		[DebuggerHidden]
		public override int GetHashCode()
		{
			var hashCode = 1971203086;
			// The string hash is folded in first and the integrity hash second, each after
			// multiplying the running value.
			hashCode = hashCode * -1521134295 + EqualityComparer<TString>.Default.GetHashCode(asStringValue);
			hashCode = hashCode * -1521134295 + EqualityComparer<TIntegrity>.Default.GetHashCode(integrityValue);
			return hashCode;
		}
	}
}
