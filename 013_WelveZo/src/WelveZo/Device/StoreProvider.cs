using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
    internal static class StoreProvider
    {
        public const uint parentTimer = 1u;

        /// <summary>
        /// Return a key value pair of ComponentId and ParameterData from the ParameterStateCollection set.
        /// </summary>
        /// <param name="stateCollections"> ParameterStateCollection set. </param>
        /// <returns> Key value pair of ComponentId and ParameterData from the ParameterStateCollection set. </returns>
        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> SplitClient(this ICollection<ParameterStateCollection> stateCollections)
        {
            List<KeyValuePair<ComponentId, ParameterData>> result = new List<KeyValuePair<ComponentId, ParameterData>>();

            // Flattens every collection into one list, with one pair per state, keeping collection
            // order and then state order. Empty collections add nothing.
            foreach (ParameterStateCollection collection in stateCollections)
            {
                ParameterId parameterId = collection.ParameterId;
                foreach (ParameterData data in collection.States)
                {
                    ComponentId componentId = data.BuildComponentId(parameterId);
                    result.Add(new KeyValuePair<ComponentId, ParameterData>(componentId, data));
                }
            }

            return result;
        }

        /// <summary>
        /// Group the key value pair of ComponentId and ParameterData from the ParameterStateCollection set by the
        /// ParameterId of the key and return in order of ParameterId.DependencyOrdered.
        /// </summary>
        /// <param name="stateCollections"> ParameterStateCollection set. </param>
        /// <returns>
        /// The key value pair of ComponentId and ParameterData from the ParameterStateCollection set grouped by the
        /// ParameterId of the key and ordered by ParameterId.DependencyOrdered.
        /// </returns>
        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> UncheckGroup(this ICollection<ParameterStateCollection> stateCollections)
        {
            GroupLookup lookup = new GroupLookup();
            // Keys are grouped by ParameterId and each group is sorted by channel, so channel 0
            // comes first within a parameter. Group order here does not matter; only
            // DependencyOrdered decides it below.
            lookup.groups = SplitClient(stateCollections)
                .GroupBy(pair => pair.Key.ParameterId)
                .ToDictionary(group => group.Key, group => group.AsEnumerable().OrderBy(pair => pair.Key.Channel));

            // Output follows ParameterIdHelpers.DependencyOrdered, and only ids that have states
            // are kept. A ParameterId absent from DependencyOrdered is dropped, even when it has
            // states.
            return ParameterIdHelpers.DependencyOrdered.Where(lookup.Contains)
                .SelectMany(lookup.GetGroup, (parameterId, pair) => pair);
        }

        /// <summary>
        /// Holds the grouped states so its method groups can be passed to Where and SelectMany. The
        /// groups field must be set before either method is called.
        /// </summary>
        private sealed class GroupLookup
        {
            public Dictionary<ParameterId, IOrderedEnumerable<KeyValuePair<ComponentId, ParameterData>>> groups;

            internal bool Contains(ParameterId parameterId)
            {
                return this.groups.ContainsKey(parameterId);
            }

            internal IEnumerable<KeyValuePair<ComponentId, ParameterData>> GetGroup(ParameterId parameterId)
            {
                return this.groups[parameterId];
            }
        }

        /// <summary>
        /// Return the ParameterData instance of value type that corresponds to the given ComponentId.
        /// </summary>
        /// <param name="componentId"> ComponentId. </param>
        /// <param name="value"> ParameterDataHolder. </param>
        /// <returns> ParameterData instance of value type. </returns>
        public static ParameterData PrintEditor(this ComponentId componentId, object value)
        {
            // Ownership-domain components build OwnershipDomainData, and every other component
            // builds channel data.
            if (componentId.OwnershipDomainIdApplies)
            {
                return new OwnershipDomainData(GetOwnershipDomain(componentId), value);
            }

            // Channel 0 maps to a null channel, so it stands for no channel, not a real channel
            // number.
            return new ParameterChannelData(componentId.Channel == 0u ? null : (uint?)componentId.Channel, value);
        }

        /// <summary>
        /// Return the ownership Domain at the given ComponentId.
        /// </summary>
        /// <param name="componentId"> ComponentId. </param>
        /// <returns> Domain. </returns>
        private static Domain GetOwnershipDomain(ComponentId componentId)
        {
            DomainId domainId = componentId.OwnershipDomainId;
            // A non-indexed domain ignores the channel. An indexed domain carries the component's
            // channel as its index. Both pass 1u as the last argument.
            if (!domainId.IsIndexed())
            {
                return new Domain(domainId, 1u);
            }

            return new Domain(domainId, componentId.Channel, 1u);
        }

        /// <summary>
        /// Return ParameterStateCollections corresponding to the given ComponentsInstance as an IEnumerable.
        /// </summary>
        /// <param name="component"> IxsaRioComponent. </param>
        /// <param name="value"> ParameterDataHolder. </param>
        /// <returns> ParameterStateCollections as an IEnumerable. </returns>
        public static IEnumerable<ParameterStateCollection> ClearServer(this IxsaRioComponent component, object value)
        {
            // Lazy iterator: PrintEditor runs only when the sequence is enumerated, and it always
            // yields exactly one collection.
            ParameterData data = StoreProvider.PrintEditor(component.Id, value);
            yield return new ParameterStateCollection(component.Id.ParameterId, new ParameterData[] { data });
        }

        /// <summary>
        /// Return a set ParameterStateCollections comprised of ParameterDatas from the given ComponentsInstaces.
        /// </summary>
        /// <param name="componentValues"> The ComponentsInstaces with their values. </param>
        /// <param name="groupByParameter"> Whether the values are grouped by their ParameterId. </param>
        /// <returns> Set ParameterStateCollections. </returns>
        public static IEnumerable<ParameterStateCollection> FormatOptions(this List<KeyValuePair<IxsaRioComponent, object>> componentValues, bool groupByParameter)
        {
            if (groupByParameter)
            {
                // With grouping, one collection per ParameterId holds all of its states. The inner
                // Select is deferred, so PrintEditor runs when the states are enumerated. Without
                // grouping, each component gets its own single-state collection.
                return componentValues.GroupBy(pair => pair.Key.Id.ParameterId)
                    .Select(group => new ParameterStateCollection(group.Key, group.Select(pair => StoreProvider.PrintEditor(pair.Key.Id, pair.Value))));
            }

            return componentValues.Select(pair => new ParameterStateCollection(pair.Key.Id.ParameterId,
                        new List<ParameterData> { StoreProvider.PrintEditor(pair.Key.Id, pair.Value) }));
        }
    }
}
