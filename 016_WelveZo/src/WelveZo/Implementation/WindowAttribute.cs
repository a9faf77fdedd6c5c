using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace WelveZo.Implementation
{
	/// <summary>
	/// Contains a <see cref="WindowAttribute{T0,T1}.id"/> and <see cref="WindowAttribute{T0,T1}.wordStream"/> pair
	/// </summary>
	/// <typeparam name="T0">id type</typeparam>
	/// <typeparam name="T1">wordStream type</typeparam>
	internal sealed class WindowAttribute<T0,T1>
	{
		#region Fields

		/// <summary>
		/// The id of the pair
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T0 idValue;
		
		/// <summary>
		/// The wordStream of the pair
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly T1 wordStreamValue;

		#endregion

		/// <summary>
		/// Construct a pair
		/// </summary>
		/// <param name="id">The id of the pair</param>
		/// <param name="wordStream">The wordStream of the pair</param>
		[DebuggerHidden]
		public WindowAttribute(T0 id, T1 wordStream)
		{
			idValue = id;
			wordStreamValue = wordStream;
		}


		/// <summary>
		/// The id of the pair
		/// </summary>
		public T0 id { get { return idValue; } }

		/// <summary>
		/// The wordStream of the pair
		/// </summary>
		public T1 wordStream { get { return wordStreamValue; } }


		/// <summary>
		/// Determine if the specified object is equal to this class instance
		/// </summary>
		/// <param name="value">The object to test</param>
		/// <returns>
		/// True if they are equal otherwise false
		/// </returns>
		[DebuggerHidden]
		public override bool Equals(object value)
		{
			// A null or a different type fails the cast and yields false rather than throwing.
			WindowAttribute<T0,T1> other = value as WindowAttribute<T0,T1>;

			// Equality is by member value, so this pair can serve as a dictionary key holding the
			// same id and wordStream.
			return (
				(other != null) &&
				EqualityComparer<T0>.Default.Equals(idValue, other.idValue) &&
				EqualityComparer<T1>.Default.Equals(wordStreamValue, other.wordStreamValue)
				);
		}
		
		/// <summary>
		/// Get the hash code for this instance.
		/// </summary>
		/// <returns>
		/// The hash code
		/// </returns>
		[DebuggerHidden]
		public override int GetHashCode()
		{
			// Combines both member hashes with wrapping arithmetic; it must stay consistent with
			// Equals, which compares the same two members.
			return unchecked((((-2020876253 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(idValue)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(wordStreamValue));
		}
		
		/// <summary>
		/// returns the string representation of this tuple containing the current id and wordStream
		/// </summary>
		/// <returns>the id and wordStream formated</returns>
		[DebuggerHidden]
		public override string ToString()
		{
			// Null members are rendered as empty text because of the null-conditional calls.
			return string.Format(null, "{{ id = {0}, wordStream = {1} }}", new object[] { idValue?.ToString(), wordStreamValue?.ToString() });
		}
	}
}
