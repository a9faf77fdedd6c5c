using System;
using System.Diagnostics;

namespace WelveZo.Implementation {
	/// <summary>
	/// Container class that holds two values together.
	/// </summary>
	/// <remarks>
	/// This class is immutable.
	/// </remarks>
	/// <typeparam name="T0">The type of the first value.</typeparam>
	/// <typeparam name="T1">The type of the second value.</typeparam>	
	internal sealed class ToolbarDesigner<T0, T1> {
		/// <summary>
		/// Both fields are hidden from the debugger so only the public properties show when
		/// inspecting an instance.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly T0 idValue;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		readonly T1 wordStreamValue;
		[DebuggerHidden]
		public ToolbarDesigner( T0 id, T1 wordStream ) {
			this.idValue = id;
			this.wordStreamValue = wordStream;
		}
		public T0 id { get { return idValue; } }
		public T1 wordStream { get { return wordStreamValue; } }
		[DebuggerHidden]
		public override bool Equals( object value ) {
			var tuple = value as ToolbarDesigner<T0,T1>;
			// Equality compares both values with their default comparers, so null in the same slot
			// counts as equal.
			return tuple != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(idValue, tuple.idValue) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(wordStreamValue, tuple.wordStreamValue);
		}
		[DebuggerHidden]
		public override int GetHashCode() {
			// The seed differs from OptionsType, but the combining scheme is the same, so equal
			// instances always hash alike.
			return (unchecked(-2020876253 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(idValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(wordStreamValue);
		}
		[DebuggerHidden]
		public override string ToString() {
			return string.Format(null, "{{ id = {0}, wordStream = {1} }}", new object[] { idValue?.ToString(), wordStreamValue?.ToString() });
		}
	}
}
