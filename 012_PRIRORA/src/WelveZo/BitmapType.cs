/*
 * Builds, once per instance, an order of ParameterId values in which each ID comes after its
 * dependencies, and lets callers enumerate it. The per-channel IDs are taken sorted by their entry
 * value, and each is placed by a depth-first walk over GetDependencies that throws on a cycle.
 */
using PRIRORA.WelveZo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelveZo
{
    internal class BitmapType : IEnumerable<ParameterId>
    {
        private static readonly int ParameterIdCount = Enum.GetValues(typeof(ParameterId)).Length;

        private readonly List<ParameterId> orderedParameterIds = new List<ParameterId>(ParameterIdCount);

        public BitmapType()
        {
            var visiting = new List<ParameterId>();
            var perChannelParameterIds = ParameterIdHelpers.PerChannelParameterIds;
            // Grouping and then ordering by key sorts by value while keeping the source order
            // within equal values.
            var groupedEntries = perChannelParameterIds.GroupBy(entry => entry.Value).OrderBy(group => group.Key).SelectMany(group => group);
            var parameterIds = groupedEntries.Select(entry => entry.Key);

            // Where is evaluated lazily, so IDs already pulled in as dependencies are skipped.
            // Example: if A depends on B, B is appended before A.
            foreach (var parameterId in parameterIds.Where(IsNotYetAdded)) AddWithDependencies(parameterId, visiting);
        }

        private void AddWithDependencies(ParameterId parameterId, ICollection<ParameterId> visiting)
        {
            var dependencies = parameterId.GetDependencies();
            if (dependencies != null)
            {
                // visiting holds the IDs on the current path, so meeting one again means a cycle.
                if (visiting.Contains(parameterId))
                    throw new ApplicationException("Detected circular dependency in parameter IDs");

                visiting.Add(parameterId);

                foreach (var dependency in dependencies.Where(IsNotYetAdded)) AddWithDependencies(dependency, visiting);

                visiting.Remove(parameterId);
            }

            orderedParameterIds.Add(parameterId); // Add at the end.
        }

        public IEnumerator<ParameterId> GetEnumerator() => orderedParameterIds.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        bool IsNotYetAdded(ParameterId parameterId) => !orderedParameterIds.Contains(parameterId);
    }
}
