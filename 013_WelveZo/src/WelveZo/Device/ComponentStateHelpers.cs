/*
 * Extension methods that convert between per-parameter state collections and flat pairs of
 * component id and parameter data. ToComponentStates flattens the collections, and
 * ToDependencyOrderedStates regroups that flat list in the order of
 * ParameterIdHelpers.DependencyOrdered, then by channel. In the other direction, ToParameterData
 * builds data for a single component id, and the ToStateCollections overloads wrap that data into
 * collections.
 */
namespace WelveZo.Device
{
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Ownership;
    static class ComponentStateHelpers
    {
        public const uint DefaultDomainValue = 1u;
        /// <summary>
        /// Builds the whole list eagerly, keeping the order of the collections and of each
        /// collection's states; duplicate component ids are kept as separate pairs.
        /// </summary>
        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> ToComponentStates(this ICollection<ParameterStateCollection> collections)
        {
            List<KeyValuePair<ComponentId, ParameterData>> result = new List<KeyValuePair<ComponentId, ParameterData>>();

            foreach (ParameterStateCollection collection in collections)
            {
                var paramId = collection.ParameterId;
                foreach (var pd in collection.States)
                {
                    var cId = pd.BuildComponentId(paramId);
                    result.Add(new KeyValuePair<ComponentId, ParameterData>(cId, pd));
                }
            }

            return result;
        }

        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> ToDependencyOrderedStates(this ICollection<ParameterStateCollection> collections)
        {
            // Groups the pairs by parameter id; OrderBy is a stable sort, so states with equal
            // channels keep their input order.
            Dictionary<ParameterId, IOrderedEnumerable<KeyValuePair<ComponentId, ParameterData>>> statesByParameter = collections.ToComponentStates().GroupBy(state => state.Key.ParameterId, state => state).ToDictionary(group => group.Key, group => group.AsEnumerable().OrderBy(state => state.Key.Channel));

            // Parameters missing from DependencyOrdered are dropped from the output, and the
            // result is lazy, so nothing is produced until the caller enumerates it.
            IEnumerable<KeyValuePair<ComponentId, ParameterData>> ordered = ParameterIdHelpers.DependencyOrdered.Where(statesByParameter.ContainsKey).SelectMany(parameterId => statesByParameter[parameterId], (parameterId, state) => state);
            return ordered;
        }

        public static ParameterData ToParameterData(this ComponentId componentId, object value)
        {
            // Ownership-domain ids take priority over channels; otherwise channel 0 maps to a null
            // channel, while channel 3, for example, stays 3.
            if (componentId.OwnershipDomainIdApplies)
            {
                return new OwnershipDomainData(ToDomain(componentId), value);
            }

            var channel = (componentId.Channel == 0) ? null : (uint?)componentId.Channel;
            return new ParameterChannelData(channel, value);
        }

        private static Domain ToDomain(ComponentId componentId)
        {
            var domainId = componentId.OwnershipDomainId;
            // Only indexed domains also carry the component's channel as their index.
            if (!domainId.IsIndexed())
            {
                return new Domain(domainId, DefaultDomainValue);
            }

            return new Domain(domainId, componentId.Channel, DefaultDomainValue);
        }

        public static IEnumerable<ParameterStateCollection> ToStateCollections(this IxsaRioComponent component, object value)
        {
            var targetComponentId = component.Id;
            var targetData = value;

            // The iterator yields exactly one collection holding one data item, and none of this
            // runs until enumeration.
            var parameterData = targetComponentId.ToParameterData(targetData);
            yield return new ParameterStateCollection(targetComponentId.ParameterId, new[] { parameterData });
        }

        public static IEnumerable<ParameterStateCollection> ToStateCollections(this List<KeyValuePair<IxsaRioComponent, object>> states, bool groupByParameter)
        {
            if (groupByParameter)
            {
                // States sharing a parameter id share one collection; for example, three states on
                // two parameters give two collections.
                return states.GroupBy(state => state.Key.Id.ParameterId, state => state).Select(group => new ParameterStateCollection(group.Key, group.Select(state => state.Key.Id.ToParameterData(state.Value))));
            }

            // Without grouping, each state gets its own one-element collection, even when
            // parameter ids repeat.
            return states.Select(state => new ParameterStateCollection(state.Key.Id.ParameterId, new List<ParameterData> { state.Key.Id.ToParameterData(state.Value) }));
        }
    }
}
