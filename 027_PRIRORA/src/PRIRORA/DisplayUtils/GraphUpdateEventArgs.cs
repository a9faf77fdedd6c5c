using System;

namespace PRIRORA.DisplayUtils
{
	/// <summary>
	/// Event args class with an index value to indicate a single updated graph index, or no index value to indicate full update.
	/// </summary>
	public class GraphUpdateEventArgs : EventArgs
	{
		/// <summary>
		/// Placed in the out parameter when the event covers the whole graph.
		/// </summary>
		public const int InvalidIndex = -1;
		private int? _index;

		public GraphUpdateEventArgs(int? index = null)
		{
			_index = index;
		}

		public bool IsGlobal => !_index.HasValue;

		/// <summary>
		/// Out param of updated index, else return false
		/// </summary>
		/// <param name="index">Updated index</param>
		/// <returns>True if a specific index is updated.</returns>
		public bool GetIndex(out int index)
		{
			// A null index means every point changed and the caller should redraw everything.
			if (!_index.HasValue)
			{
				index = InvalidIndex;
				return false;
			}
			index = _index.Value;
			return true;
		}
	}
}
