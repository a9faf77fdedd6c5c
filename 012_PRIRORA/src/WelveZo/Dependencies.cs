/*
 * Orders every defined ParameterId so that each one comes after the ids named by its
 * DependencyAttribute entries. A static map of those dependencies is read once from the enum. The
 * constructor then runs a depth-first visit over all ids. Visit recurses into the dependencies
 * that are not yet placed, then appends the id itself. A visiting set holds the current recursion
 * path so that a cycle throws. Enumerating the instance returns the finished list, and
 * ParameterIdHelpers.DependencyOrdered takes it once as an array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.UtilsLib;

namespace WelveZo
{
    /// <summary>
    /// Orders the parameter IDs so that each comes after all the parameters it depends on.
    /// </summary>
    internal class Dependencies : IEnumerable<ParameterId>
    {
        private static readonly int parameterCount = Enum.GetValues(typeof(ParameterId)).Length;
        /// <summary>
        /// Maps each entry to the ids from its DependencyAttribute entries, or to null when the
        /// entry has no value.
        /// </summary>
        private static readonly Dictionary<ParameterId, ParameterId[]> dependencies = AttributeHelpers.GetMultiFromEnumEntries<ParameterId, DependencyAttribute>()
                                                                        .ToDictionary(entry => entry.Key,
                                                                                entry => entry.Value == null
                                                                                            ? null
                                                                                            : entry.Value.Select(dependency => dependency.ParameterId).ToArray());
        /// <summary>
        /// Sized up front for the full enum, because every defined id ends up in this list.
        /// </summary>
        private readonly List<ParameterId> ordered = new List<ParameterId>(parameterCount);

        public Dependencies()
        {
            // Starts with an empty path; Build and Visit share this collection through the whole
            // sort.
            Build(new List<ParameterId>());
        }

        public static IEnumerable<ParameterId> GetDependencies(ParameterId parameterId)
        {
            // A null map entry means no dependencies and becomes an empty sequence.
            IEnumerable<ParameterId> result = dependencies[parameterId];
            return result ?? Enumerable.Empty<ParameterId>();
        }

        private void Build(ICollection<ParameterId> visiting)
        {
            PriroraAssert.Assert(visiting != null);
            // The grouping key orders false before true, so non-per-channel ids are visited first;
            // a per-channel id lands earlier only when something depends on it.
            foreach (var parameterId in ParameterIdHelpers.Defined
                                                                  .GroupBy(id => id.IsDereferencedByChannel())
                                                                  .OrderBy(group => group.Key)
                                                                  .SelectMany(group => group.AsEnumerable()))
            {
                if (IsNotOrdered(parameterId))
                {
                    Visit(parameterId, visiting);
                }
            }
        }
        
        private void Visit(ParameterId parameterId, ICollection<ParameterId> visiting)
        {
            IEnumerable<ParameterId> required = GetDependencies(parameterId);
            if(required != null)
            {
                // If the id is already on the current path, the path has looped. For example, when
                // A needs B and B needs A, Visit(A) adds A, then Visit(B) reaches A again and
                // throws.
                if(visiting.Contains(parameterId))
                {
                    throw new ApplicationException("Detected circular dependency in parameter IDs");
                }
                visiting.Add(parameterId);
                // Where is evaluated lazily, so a dependency placed during an earlier sibling's
                // recursion is skipped here.
                foreach (var dependency in required.Where(IsNotOrdered))
                {
                    Visit(dependency, visiting);
                }
                // The id is removed on the way back up, so a dependency shared by two branches is
                // not mistaken for a cycle.
                visiting.Remove(parameterId);
            }
            // Added after its dependencies, so it lands behind all of them. Build skips any
            // defined parameter already placed as a dependency, so each appears only once.
            ordered.Add(parameterId);
        }
        
        public IEnumerator<ParameterId> GetEnumerator()
        {
            return ordered.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        
        private bool IsNotOrdered(ParameterId parameterId)
        {
            // This is a linear scan of the list, so the whole sort costs roughly the square of the
            // parameter count.
            return !ordered.Contains(parameterId);
        }
    }
}
