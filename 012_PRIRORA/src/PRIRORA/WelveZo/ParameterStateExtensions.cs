/*
 * Converts between parameter state collections and component-keyed state maps. ToComponentStates
 * flattens each channel of each collection into one dictionary, and ToOrderedComponentStates
 * regroups it by parameter and emits it in ParameterIdHelpers.DependencyOrder with channels
 * ascending. The reverse conversions wrap remote component states into collections stamped with
 * version 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.WelveZo
{
    public static class ParameterStateExtensions
    {
        public static Dictionary<ComponentId, object> ToComponentStates(this ICollection<ParameterStateCollection> states)
        {
            // A null channel becomes 0; a repeated parameter-and-channel pair, such as null and 0
            // in one collection or one parameter in two collections, makes ToDictionary throw.
            return states.Select(collection => new { parameterStates = collection, parameterId = collection.ParameterId.ParameterId }).
                SelectMany(
                    token => token.parameterStates.PerChannelStates.ToDictionary(ps => new ComponentId(token.parameterId, ps.Channel.GetValueOrDefault()), ps => ps.State),
                    (token, kvp) => kvp).
                ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        public static IEnumerable<KeyValuePair<ComponentId, object>> ToOrderedComponentStates(this ICollection<ParameterStateCollection> states)
        {
            var sortedValues = states.ToComponentStates().GroupBy(kvp => kvp.Key.ParameterId).ToDictionary(g => g.Key, g => g.AsEnumerable().OrderBy(kvp => kvp.Key.Channel));

            // Parameters missing from DependencyOrder are left out of the result.
            return ParameterIdHelpers.DependencyOrder.Where(pId => sortedValues.ContainsKey(pId)).SelectMany(pId => sortedValues[pId], (pId, kvp) => kvp);
        }

        public static IEnumerable<ParameterStateCollection> ToParameterStateCollections(this RemoteComponent component, object state)
        {
            // Channel 0 becomes a null channel, which ToComponentStates maps back to 0.
            yield return new ParameterStateCollection(new VersionedParameterId(component.Id.ParameterId, 1),
                new[]
                {
                    new ParameterChannelData(component.Id.Channel == 0 ? (uint?) null : component.Id.Channel, state)
                });
        }

        public static IEnumerable<ParameterStateCollection> ToParameterStateCollections(this Dictionary<RemoteComponent, object> statesByComponent)
        {
            // Unlike the single-component form, channel 0 stays 0 here; collections are built
            // lazily as the result is enumerated.
            return statesByComponent.GroupBy(kvp => kvp.Key.Id.ParameterId)
                .Select(g => new ParameterStateCollection(new VersionedParameterId(g.Key, 1),
                    g.Select(kvp => new ParameterChannelData((uint?) kvp.Key.Id.Channel, kvp.Value))));
        }
    }
}
