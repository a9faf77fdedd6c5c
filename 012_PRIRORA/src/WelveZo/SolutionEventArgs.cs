using PRIRORA.WelveZo;
using PRIRORA.UtilsLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelveZo
{

    /// <summary>
    /// Helper class used to sort an array of ParameterIds so that parameters that are dereferenced
    /// within the Dependents of other parameters are returned before those dependents.
    /// </summary>
    class SolutionEventArgs : IEnumerable<ParameterId>
    {

        private static readonly int parameterCount = Enum.GetValues(typeof(ParameterId)).Length;

        private static readonly Dictionary<ParameterId, ParameterId[]> dependencies =
            AttributeHelpers.GetMultiFromEnumEntries<ParameterId, DependencyAttribute>()
                            .ToDictionary(x => x.Key, x => x.Value?.Select(attr => attr.ParameterId).ToArray());

        public static IEnumerable<ParameterId> FreeAssembly(ParameterId id)
        {
            // Throws KeyNotFoundException for an id missing from the dictionary. A null entry
            // means the id has no dependencies.
            var deps = dependencies[id];
            return deps ?? Enumerable.Empty<ParameterId>();
        }

        private readonly List<ParameterId> orderedIds = new List<ParameterId>(parameterCount);

        /// <summary>
        /// IEnumerable of the ordered ParameterIds
        /// </summary>
        public SolutionEventArgs()
        {
            Order(new List<ParameterId>());
        }

        /// <summary>
        /// Orders the ParameterIds so that a parameter that dereferences (dereferencer) another (dependent)
        /// is listed before the dependent
        /// </summary>
        /// <param name="visiting">The ids currently being resolved, used to detect circular dependencies</param>
        private void Order(ICollection<ParameterId> visiting)
        {
            // The bool key sorts false before true, so ids that no channel dereferences are
            // resolved first. Within each group, the order of Defined is kept.
            var pending = ParameterIdHelpers.Defined
                .GroupBy(x => ParameterIdHelpers.IsDereferencedByChannel(x))
                .OrderBy(x => x.Key)
                .SelectMany(x => x.AsEnumerable());

            foreach (var id in pending.Where(IsNotOrdered))
            {
                Resolve(id, visiting);
            }
        }

        private void Resolve(ParameterId id, ICollection<ParameterId> visiting)
        {
            var deps = FreeAssembly(id);

            if (deps != null)
            {
                // visiting holds the ids on the current recursion path, so meeting one of them
                // again means a cycle.
                if (visiting.Contains(id))
                {
                    throw new ApplicationException("Detected circular dependency in parameter IDs");
                }

                visiting.Add(id);
                // Where is lazy and re-checked on each step, so a dependency ordered by an earlier
                // sibling's recursion is not visited again.
                var pending = deps.Where(IsNotOrdered);

                foreach (var y in pending)
                {
                    Resolve(y, visiting);
                }

                // Taking the id off the path lets another branch reach it without being reported
                // as circular.
                visiting.Remove(id);
            }

            // The id is added only after all of its dependencies, so they always come before it.
            orderedIds.Add(id);
        }

        /// <inheritdoc />
        public IEnumerator<ParameterId> GetEnumerator()
        {
            return orderedIds.GetEnumerator();
        }

        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private bool IsNotOrdered(ParameterId id)
        {
            return !orderedIds.Contains(id);
        }
    }
}
