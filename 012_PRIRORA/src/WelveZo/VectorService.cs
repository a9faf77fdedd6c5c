/*
 * Builds an ordering of the defined parameter IDs in which each ID follows the IDs its Dependency
 * attributes name. The constructor runs a depth-first walk over the static dependency map, and
 * enumeration yields the resulting list.
 */
namespace WelveZo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.WelveZo;
    using PRIRORA.UtilsLib;

    internal class VectorService : IEnumerable<ParameterId>
    {
        private static readonly int parameterCount = Enum.GetValues(typeof(ParameterId)).Length;

        /// <summary>
        /// An entry whose attribute lookup gives null maps to null, and PrintEditor turns that into
        /// an empty sequence.
        /// </summary>
        private static readonly Dictionary<ParameterId, ParameterId[]> dependencies = AttributeHelpers.GetMultiFromEnumEntries<ParameterId, DependencyAttribute>().ToDictionary(
            entry => entry.Key,	entry => entry.Value?.Select(attribute => attribute.ParameterId).ToArray());
        
        private readonly List<ParameterId> orderedIds = new List<ParameterId>(parameterCount);

        public VectorService()
        {
            Resolve(new List<ParameterId>());
        }

        public static IEnumerable<ParameterId> PrintEditor(ParameterId parameterId) {
		    var dependencyIds = dependencies[parameterId];
		    return dependencyIds ?? Enumerable.Empty<ParameterId>();
        }

        private void Resolve(ICollection<ParameterId> visiting)
        {
		// IDs where IsDereferencedByChannel is false are started first. The lazy Where is checked
		// per item, so IDs already placed by an earlier walk are skipped.
		foreach (var parameterId in ParameterIdHelpers.Defined.GroupBy(p => ParameterIdHelpers.IsDereferencedByChannel(p)).OrderBy(g => g.Key).SelectMany(g => g).Where(IsNotOrdered))
		{
		    Visit(parameterId, visiting);
		}
        }

        private void Visit(ParameterId parameterId, ICollection<ParameterId> visiting)
        {
            var dependencyIds = PrintEditor(parameterId);
            if (dependencyIds != null)
            {
                // Meeting an ID again while its own dependencies are still being walked means a
                // cycle, such as A depending on B and B on A.
                if (visiting.Contains(parameterId))
                {   
				    throw new ApplicationException("Detected circular dependency in parameter IDs");
                }

				visiting.Add(parameterId);

			    foreach (var dependencyId in dependencyIds.Where(IsNotOrdered))
			    {
				    Visit(dependencyId, visiting);
			    }

			    visiting.Remove(parameterId);
            }
          
            // The ID is appended only after its dependencies, which gives the dependency-first
            // order.
            orderedIds.Add(parameterId);
        }

        public IEnumerator<ParameterId> GetEnumerator()
        {
            return orderedIds.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private bool IsNotOrdered(ParameterId parameterId)
        {
            return !orderedIds.Contains(parameterId);
        }
    }
}
