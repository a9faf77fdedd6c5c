/*
 * Holds an immutable pair of values of two generic types, exposed as left and right, with value
 * equality. Two instances are equal when both components match under their default equality
 * comparers. The hash mixes both component hashes, so equal pairs always hash alike. ToString
 * renders the pair as "{ left = …, right = … }".
 */
namespace GenericFunction
{
	internal sealed class BookmarkStream<T0, T1>
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private readonly T0 activePath ;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private readonly T1 optionsPosition ;
		[System.Diagnostics.DebuggerHidden]
		public BookmarkStream(T0 activePath, T1 optionsPosition) { this.activePath = activePath ; this.optionsPosition = optionsPosition ; }
		public T0 left => this.activePath ;
		public T1 right => this.optionsPosition ;
		[System.Diagnostics.DebuggerHidden]
		public override string ToString()
		{
			var builder = new System.Text.StringBuilder() ;
			builder.Append("{ left = ") ;
			// A null component appends nothing, which leaves an empty slot in the text.
			builder.Append(this.activePath) ;
			builder.Append(", right = ") ;
			builder.Append(this.optionsPosition) ;
			builder.Append(" }") ;
			return builder.ToString() ;
		}
		[System.Diagnostics.DebuggerHidden]
		public override bool Equals(object value) => value is BookmarkStream<T0, T1> other && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(activePath, other.activePath) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(optionsPosition, other.optionsPosition) ;
		[System.Diagnostics.DebuggerHidden]
		public override int GetHashCode()
		{
			var num = -1876593290 ;
			// Order matters: the first hash is multiplied before the second is added, so swapping
			// the values usually changes the result.
			num = -1521134295 * num + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(activePath) ;
			return -1521134295 * num + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(optionsPosition) ;
		}
	}
}
