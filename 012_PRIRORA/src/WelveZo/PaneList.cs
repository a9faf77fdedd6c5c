using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.UtilsLib;

namespace WelveZo
{
	internal class PaneList : IEnumerable<ParameterId>
	{
		/** The ordered list of ParameterIds. **/
		private readonly List<ParameterId> sortedIds = new List<ParameterId>(ParameterIdCount);

		// The dictionary mapping a parameter-ID to its children parameter-IDs does not change at runtime,
		// so it can be cached
		private static readonly int ParameterIdCount = Enum.GetValues(typeof(ParameterId)).Length;
		private static readonly Dictionary<ParameterId, ParameterId[]> dependencyMap =
				AttributeHelpers.GetMultiFromEnumEntries<ParameterId, DependencyAttribute>()
				.ToDictionary(entry => entry.Key, entry => entry.Value?.Select(dependency => dependency.ParameterId).ToArray());

		/** Initialize a list of parameter-IDs, sorted such that dependencies are minimised (e.g. "A" in "B"'s dependencies has a lower index in sortedIds than "B") **/
		public PaneList()
		{
			SortAll(new List<ParameterId>());
		}

		/** Uses a static dictionary to search for the parameter-IDs dependencies. **/
		public static IEnumerable<ParameterId> SearchResource(ParameterId id)
		{
			// The indexer throws KeyNotFoundException for an id that has no entry in the map; a
			// null entry becomes an empty sequence.
			IEnumerable<ParameterId> dependencies = dependencyMap[id];
			return dependencies ?? Enumerable.Empty<ParameterId>();
		}

		/** <summary>Goes through all defined parameter-IDs, starting with the ones that are not dereferenced by channel and ending with those that are.
		@param visiting      An initially empty list, which can contain children for recursive calls, used to catch circular dependencies.</summary>**/
		private void SortAll(ICollection<ParameterId> visiting)
		{
			// false sorts before true, so parameters not dereferenced by channel are placed ahead
			// of those that are.
			foreach (ParameterId i in ParameterIdHelpers.Defined
				.GroupBy(id => id.IsDereferencedByChannel()).OrderBy(group => group.Key).SelectMany(group => group.AsEnumerable()))
			{ if (IsNotSorted(i)) { SortRecursive(i, visiting); } }
		}

		private void SortRecursive(ParameterId id, ICollection<ParameterId> visiting)
		{
			IEnumerable<ParameterId> dependencies = SearchResource(id);
			if (dependencies != null)
			{
				// visiting holds only the ids on the current recursion path, so meeting one again
				// means a cycle.
				if (visiting.Contains(id)) { throw new ApplicationException("Detected circular dependency in parameter IDs"); }
				else
				{
					visiting.Add(id);

					// Only try to sort those children that haven't been sorted yet
					foreach (ParameterId j in dependencies.Where(IsNotSorted))
					{ SortRecursive(j, visiting); }

					// Removing the id once its subtree is done keeps a dependency shared by
					// sibling branches from being reported as circular.
					visiting.Remove(id);
				}
			}

			// The id is added only after its dependencies have been added, so each dependency gets
			// a lower index.
			sortedIds.Add(id);
		}

		public IEnumerator<ParameterId> GetEnumerator()
		{ return sortedIds.GetEnumerator(); }

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{ return GetEnumerator(); }

		/// <summary>
		/// This is a linear search over sortedIds, so each check grows with the list.
		/// </summary>
		private bool IsNotSorted(ParameterId id)
		{ return !sortedIds.Contains(id); }
	}
}
