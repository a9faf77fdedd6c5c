using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using ParameterList = System.Collections.Generic.List<PRIRORA.WelveZo.Implementation.ParameterData>;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Device {
    /// <summary>Various extension methods to build Device data from Device Component State messages</summary>
    internal static class ParameterStateExtensions {
        /// <summary>
        /// Version number exposed for callers; nothing shown here reads it.
        /// </summary>
        public const uint DefaultVersion = 1;

        /// <summary>
        /// Takes data received from a Device and builds a collection of tuples for each ComponentId/ParameterData pair
        /// Note: there's a 1:1 correspondence for manual parameters but auto-status parameters include arrays
        ///        -- so a separate ComponentId/ParameterData pair is required for each item in the array.
        /// </summary>
        /// <param name="parameterStates">The parameter ID and the data received for that parameter.</param>
        /// <returns>An enumerable list of tuples with each ComponentId and associated ParameterData, in the same sequence as received.</returns>
        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> ToComponentData(this ICollection<ParameterStateCollection> parameterStates) {
            var result = new List<KeyValuePair<ComponentId, ParameterData>>();

            // Each collection may hold several states (auto-status arrays), so one input
            // collection can yield many pairs; an empty input gives an empty list.
            foreach (var stateCollection in parameterStates) {
                ParameterId parameterId     = stateCollection.ParameterId;

                foreach (var state in stateCollection.States) {
                    ComponentId componentId = state.BuildComponentId(parameterId);

                    result.Add(new KeyValuePair<ComponentId, ParameterData>(componentId, state));
                }
            }

            return result;
        }

        /// <summary>
        /// Takes data received from a Device and orders it by the dependency order of its parameter IDs
        /// (ParameterIdHelpers.DependencyOrdered), then by channel.
        /// </summary>
        /// <param name="parameterStates">The parameter ID and the data received for that parameter.</param>
        /// <returns>An enumerable list of tuples with each ComponentId and associated ParameterData, in dependency order.</returns>
        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> ToOrderedComponentData(this ICollection<ParameterStateCollection> parameterStates) {
            var lookup = new ParameterLookup();

            // Groups by ParameterId and sorts each group by channel, so within one parameter the
            // channels ascend while the order across parameters is left to DependencyOrdered.
            lookup.byParameter = ToComponentData(parameterStates).GroupBy(pair => pair.Key.ParameterId)
                                                        .ToDictionary(group => group.Key, group => group.AsEnumerable().OrderBy(pair => pair.Key.Channel));

            // Walks DependencyOrdered rather than the dictionary so parameters come out in
            // dependency order; IDs not received are skipped, and IDs received but absent from
            // DependencyOrdered are dropped.
            return ParameterIdHelpers.DependencyOrdered.Where(lookup.Contains).SelectMany(lookup.Get,
                                                                                    (parameterId, pair) => pair);
        }

        /// <summary>
        /// Generate the ParameterData corresponding to the supplied ComponentId and value,
        /// either a new OwnershipDomainData if the ComponentId has an OwnershipDomainId,
        /// or fall back to ChannelData if not.
        /// </summary>
        /// <param name="componentId">The component ID the data is built for.</param>
        /// <param name="value">The value for this ComponentId.</param>
        public static ParameterData ToParameterData(this ComponentId componentId, object value) {
            if (componentId.OwnershipDomainIdApplies) {
                return new OwnershipDomainData(BuildDomain(componentId), value);
            }

            // Channel 0 is sent as no channel at all, so a channel-less component and channel 0
            // cannot be told apart here.
            uint? channel = componentId.Channel == 0 ? (uint?)null : componentId.Channel;
            return new ParameterChannelData(channel, value);
        }

        /// <summary>
        /// Utility method to build a Domain object from a data type in a ComponentId
        /// </summary>
        private static Domain BuildDomain(ComponentId componentId) {
            var domainId = componentId.OwnershipDomainId;
            // Non-indexed domains take no channel; indexed ones carry the component's channel as
            // the index.
            if (!domainId.IsIndexed()) {
                return new Domain(domainId, 1u);
            }
            return new Domain(domainId, componentId.Channel, 1u);
        }

        /// <summary>
        /// Takes a component and its value and creates a list of CsmLib ParameterState Objects.
        /// </summary>
        /// <param name="component">The component to build the state for.</param>
        /// <param name="value">The value for this component.</param>
        /// <returns>A list of CsmLib ParameterStateCollection objects.</returns>
        public static IEnumerable<ParameterStateCollection> ToParameterStates(this IxsaRioComponent component, object value) {

            var data = ToParameterData(component.Id, value);

            yield return new ParameterStateCollection(component.Id.ParameterId, new [] { data });
        }

        /// <summary>
        /// Takes a list of ComponentId/Value pairs and converts them into a list of CsmLib ParameterState Objects.
        /// </summary>
        /// <param name="componentValues">A collection of ComponentId/Value pairs.</param>
        /// <param name="grouped">If true, group into multiple collections for each parameter ID required.</param>
        /// <returns>A list of CsmLib ParameterStateCollection objects.</returns>
        public static IEnumerable<ParameterStateCollection> ToParameterStateCollections(this List<KeyValuePair<IxsaRioComponent, object>> componentValues, bool grouped) {

            // Grouped mode packs all values sharing a ParameterId into one collection, in
            // first-seen order; ungrouped mode sends one single-value collection per pair, keeping
            // input order.
            if (grouped) {
                return componentValues.GroupBy(pair => pair.Key.Id.ParameterId)
                                      .Select(group => new ParameterStateCollection(group.Key, group.Select(pair => ToParameterData(pair.Key.Id, pair.Value))));
            }

            return componentValues.Select(pair => new ParameterStateCollection(pair.Key.Id.ParameterId,
                                                                               new List<ParameterData> { ToParameterData(pair.Key.Id, pair.Value) }));
        }

        /// <summary>
        /// Holds the per-parameter groups so Contains and Get can be passed as method groups to
        /// Where and SelectMany; byParameter must be set before either is called.
        /// </summary>
        private sealed class ParameterLookup {
            public Dictionary<ParameterId, IOrderedEnumerable<KeyValuePair<ComponentId, ParameterData>>> byParameter;

            internal bool Contains(ParameterId parameterId) {
                return this.byParameter.ContainsKey(parameterId);
            }

            internal IEnumerable<KeyValuePair<ComponentId, ParameterData>> Get(ParameterId parameterId) {
                return this.byParameter[parameterId];
            }
        }

    }


}
