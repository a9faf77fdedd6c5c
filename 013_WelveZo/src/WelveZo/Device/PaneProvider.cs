/*
 * Converts between ParameterStateCollection batches and per-component (ComponentId, ParameterData)
 * pairs. ProcessContext flattens collections into pairs, and ReplaceMemory reorders those pairs by
 * parameter dependency and channel. ExtractAssembly turns a component id and a raw value into
 * ParameterData, and UnregisterDialog and ResolveGroup use it to wrap values back into
 * collections.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;

namespace WelveZo.Device
{
    internal static class PaneProvider
    {
        public const uint Id = 1;

        /// <summary>
        /// Each state is keyed by the component id it builds from its collection's parameter id;
        /// the result is a filled list, so callers can enumerate it more than once.
        /// </summary>
        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> ProcessContext(this ICollection<ParameterStateCollection> collections)
        {
            var retId = new List<KeyValuePair<ComponentId, ParameterData>>();
            foreach (var parameterStates in collections)
            {
                var parameterId = parameterStates.ParameterId;
                foreach (var parameterData in parameterStates.States)
                {
                    var cid = parameterData.BuildComponentId(parameterId);
                    retId.Add(new KeyValuePair<ComponentId, ParameterData>(cid, parameterData));
                }
            }
            return retId;
        }

        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> ReplaceMemory(
                this ICollection<ParameterStateCollection> collections)
        {
            // Pairs are grouped per parameter id and each group is sorted by ascending channel, so
            // channels 3, 1, 2 come out as 1, 2, 3.
            var stateDictionary = collections.ProcessContext().GroupBy(pair => pair.Key.ParameterId).ToDictionary(group => group.Key, group => group.AsEnumerable().OrderBy(pair => pair.Key.Channel));
            // Groups are emitted in DependencyOrdered order, and any parameter id missing from
            // that sequence is dropped from the output.
            return ParameterIdHelpers.DependencyOrdered.Where(stateDictionary.ContainsKey).SelectMany(parameterId => stateDictionary[parameterId], (parameterId, state) => state);
        }

        public static ParameterData ExtractAssembly(this ComponentId componentId, object value)
        {
            if (componentId.OwnershipDomainIdApplies)
            {
                return new OwnershipDomainData(BuildDomain(componentId), value);
            }
            else
            {
                // Channel 0 becomes a null channel rather than channel 0.
                return new ParameterChannelData(componentId.Channel != 0 ? new uint?(componentId.Channel) : null, value);
            }
        }

        private static Domain BuildDomain(ComponentId componentId)
        {
            DomainId domainId = componentId.OwnershipDomainId;
            // Non-indexed domains ignore the component channel.
            if (!domainId.IsIndexed()) return new Domain(domainId, 1);
            return new Domain(domainId, componentId.Channel, 1);
        }

        public static IEnumerable<ParameterStateCollection> UnregisterDialog(this IxsaRioComponent component, object value)
        {
            var adaptedParameterData = ExtractAssembly(component.Id, value);
            // This is a deferred iterator, so the value is converted only when the sequence is
            // enumerated.
            yield return new ParameterStateCollection(component.Id.ParameterId, new ParameterData[] { adaptedParameterData });
        }

        public static IEnumerable<ParameterStateCollection> ResolveGroup(this List<KeyValuePair<IxsaRioComponent, object>> components,
            bool groupByParameter)
        {
            // Grouping yields one collection per parameter id holding all of its values; otherwise
            // each pair becomes its own single-item collection.
            if (groupByParameter)
            {
                return components.GroupBy(pair => pair.Key.Id.ParameterId).Select(group => new ParameterStateCollection(group.Key,
                    group.Select(pair => pair.Key.Id.ExtractAssembly(pair.Value))));
            }
            return components.Select(pair => new ParameterStateCollection(pair.Key.Id.ParameterId,
                new List<ParameterData> { PaneProvider.ExtractAssembly(pair.Key.Id, pair.Value) }));
        }
    }
}
