using System;
using System.Collections.Generic;
using System.Linq;
using WelveZo.Device;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Ownership;

namespace WelveZo.Device
{
    /// <summary>Provides the arguments of a transmission to a Dante device.</summary>
    internal sealed class TransmitEventArgs : EventArgs
    {
        private readonly Arguments arguments;

        public TransmitEventArgs(Arguments arguments)
        {
            this.arguments = arguments;
        }

        /// <summary>The parameter states of the transmission.</summary>
        public Arguments Arguments
        {
            get { return arguments; }
        }
    }

    static class ParameterStateExtensions
    {
        public const UInt32 DefaultDomainCount = 1;

        /// <summary>
        /// Flattens the Transmit Batcher ParameterStateCollections to a list of KeyValuePairs,
        /// each corresponding to exactly one ParameterData.
        /// </summary>
        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> Flatten(this ICollection<ParameterStateCollection> collections)
        {
            var result = new List<KeyValuePair<ComponentId, ParameterData>>();
            foreach (var collection in collections)
            {
                var parameterId = collection.ParameterId;

                foreach (var state in collection.States)
                {
                	// The ComponentId is rebuilt from the collection's ParameterId and each state,
                	// so every pair carries its own parameter and channel for grouping later.
                	var componentId = state.BuildComponentId(parameterId);
                	result.Add(new KeyValuePair<ComponentId, ParameterData>(componentId, state));
                }
            }

            return result;
        }

        /// <summary>
        /// Orders a series of transmit or receive states (<paramref name="collections" />)
        /// by parameter dependency and then by channel.
        /// </summary>
        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> AggregateStates(this ICollection<ParameterStateCollection> collections)
        {
            // Every state is grouped by its ParameterId, and each group is ordered by channel.
            // Duplicate ComponentIds are kept, so the same channel can appear more than once in a
            // group.
            var lookup = new StateLookup
            {
                statesByParameter = collections.Flatten().GroupBy(pair => pair.Key.ParameterId).ToDictionary(grouping => grouping.Key, grouping => grouping.OrderBy(pair => pair.Key.Channel))
            };

            // The sequence of ParameterIdHelpers.DependencyOrdered decides the output order, not
            // the order of the input collections. A parameter present in the input but missing
            // from that list is dropped from the result. The query is deferred, so it runs each
            // time it is enumerated.
            return from parameterId in ParameterIdHelpers.DependencyOrdered where lookup.Contains(parameterId) from state in lookup.Get(parameterId) select state;
        }

        public static ParameterData ToParameterData(this ComponentId componentId, object value)
        {
            if (componentId.OwnershipDomainIdApplies)
            {
                return new OwnershipDomainData(CreateDomain(componentId), value);
            }

            // Channel 0 is sent as a null channel rather than as channel 0.
            return new ParameterChannelData(componentId.Channel == 0 ? null : (UInt32?)componentId.Channel, value);
        }

        private static Domain CreateDomain(ComponentId componentId)
        {
            var domainId = componentId.OwnershipDomainId;

            // A non-indexed domain gets no channel. An indexed domain uses the component's channel
            // as its index. Both get a count of DefaultDomainCount.
            if (!domainId.IsIndexed())
            {
                return new Domain(domainId, DefaultDomainCount);
            }

            return new Domain(domainId, componentId.Channel, DefaultDomainCount);
        }

        private sealed class StateLookup
        {
            public Dictionary<ParameterId, IOrderedEnumerable<KeyValuePair<ComponentId, ParameterData>>> statesByParameter;

            public bool Contains(ParameterId parameterId)
            {
                return this.statesByParameter.ContainsKey(parameterId);
            }

            public IEnumerable<KeyValuePair<ComponentId, ParameterData>> Get(ParameterId parameterId)
            {
                return this.statesByParameter[parameterId];
            }
        }

        /// <summary>
        /// Returns a series of <see cref="ParameterStateCollection" /> that must be synced to the Dante device in order
        /// to bring it to the current state (<paramref name="value" />).
        /// </summary>
        public static IEnumerable<ParameterStateCollection> ToParameterStates(this PRIRORA.WelveZo.Device.IxsaRioComponent component, object value)
        {
            // The result is always a single collection that holds the single state for this
            // component.
            yield return new ParameterStateCollection(component.Id.ParameterId, new [] {component.Id.ToParameterData(value)});
        }

        /// <summary>
        /// Converts component values into a series of <see cref="ParameterStateCollection" />s, grouped by parameter if requested.
        /// </summary>
        public static IEnumerable<ParameterStateCollection> ToParameterStateCollections(this List<KeyValuePair<IxsaRioComponent, Object>> components, bool groupByParameter)
        {
            // When grouping, components that share a ParameterId are merged into one collection
            // and keep their input order. Without grouping, each component gets its own one-state
            // collection.
            return groupByParameter ? (from pair in components group pair by pair.Key.Id.ParameterId into grouping select new ParameterStateCollection(grouping.Key, from item in grouping select item.Key.Id.ToParameterData(item.Value)))
             					   : (from pair in (IEnumerable<KeyValuePair<IxsaRioComponent, Object>>) components select new ParameterStateCollection(pair.Key.Id.ParameterId, new List<ParameterData> { pair.Key.Id.ToParameterData(pair.Value) }));
        }
    }
}
