using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.UtilsLib;
using static PRIRORA.UtilsLib.AttributeHelpers;

namespace WelveZo
{
    /// <summary>
    /// Orders the parameters so that each one follows the parameters it depends on.
    /// </summary>
    internal class ConditionSettings : IEnumerable<ParameterId>
    {
        private static readonly int parameterCount = Enum.GetValues(typeof(ParameterId)).Length;

        /// <summary>
        /// Outline for each parameter which is dependent on earlier parameters, 
        /// i.e. its byte representation in output needs to be available by the time the parameter is parsed.
        /// The entry in the list is an array of parameters which have to be available for the attributed parameter to serialize. 
        /// </summary>
        private static readonly Dictionary<ParameterId, ParameterId[]> dependencyMap =
            GetMultiFromEnumEntries<ParameterId, DependencyAttribute>().ToDictionary(entry => entry.Key,
                entry => entry.Value?.Select(attribute => attribute.ParameterId)?.ToArray());

        /// <summary>
        /// Returns the collection of parameters that the received parameter depends on.
        /// </summary>
        public static IEnumerable<ParameterId> DisableConnection(ParameterId parameterId)
        {
            // Throws KeyNotFoundException if the id is not a key of dependencyMap.
            var dependencies = dependencyMap[parameterId];
            // A null map entry, for a parameter with no dependency markings, becomes an empty
            // sequence, so callers never receive null.
            return dependencies ?? ((IEnumerable<ParameterId>)Enumerable.Empty<ParameterId>());
        }

        /// <summary>
        /// Stores the parameters in dependency order.
        /// </summary>
        private readonly List<ParameterId> orderedParameters = new List<ParameterId>(parameterCount);

        public ConditionSettings()
        {
            BuildOrder(new List<ParameterId>());
        }

        /// <summary>
        /// Records every defined parameter, preceded by the parameters it depends on.
        /// </summary>
        private void BuildOrder(ICollection<ParameterId> visiting)
        {
            // Ordering by the boolean key puts parameters not dereferenced by channel (false)
            // before those that are (true), keeping Defined order within each group.
            foreach (var parameterId in ParameterIdHelpers.Defined.GroupBy(parameter => parameter.IsDereferencedByChannel())
                .OrderBy(group => group.Key).SelectMany(group => group.AsEnumerable()).Where(IsNotYetOrdered))
            {
                Visit(parameterId, visiting);
            }
        }

        private void Visit(
            ParameterId parameterId,
            /* provided solely to allow recursion to detect deadlock */
            ICollection<ParameterId> visiting)
        {
            var dependencies = DisableConnection(parameterId);

            /* Construct dependencies */
            if (dependencies != null)
            {
                // visiting holds only the ids on the current recursion path, so meeting one of
                // them again means a cycle.
                if (visiting.Contains(parameterId))
                {
                    throw new ApplicationException("Detected circular dependency in parameter IDs");
                }

                visiting.Add(parameterId);

                // The filter runs lazily, so a dependency recorded earlier in this same loop is
                // skipped.
                foreach (var dependency in dependencies.Where(IsNotYetOrdered))
                {
                    Visit(dependency, visiting);
                }

                // Removing on the way back out lets two parameters share a dependency without it
                // being reported as circular.
                visiting.Remove(parameterId);
            }

            /* Finally record this parameter */
            orderedParameters.Add(parameterId);
        }

        /*
         * Implementing the IEnumerable<ParameterId> interface means we can use this
         * object in foreach statements.
         */
        public IEnumerator<ParameterId> GetEnumerator()
        {
            return orderedParameters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private bool IsNotYetOrdered(ParameterId parameterId)
        {
            return !orderedParameters.Contains(parameterId);
        }
    }
}
