namespace WelveZo.Device
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Ownership;

    #endregion

    /// <summary>
    ///   Root scope for Device namespace.
    /// </summary>
    internal static class PartitionScope
    {
        /// <summary>
        ///   Local mirror of Part number 1
        /// </summary>
        public const uint rootVersion = 1;

        #region Public Methods

        /// <summary>
        ///   Flattens parameter state collections into ComponentId / ParameterData pairs.
        /// </summary>
        /// <param name="collections">The parameter state collections.</param>
        /// <returns>The ComponentId / ParameterData pairs.</returns>
        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> ProcessTextFile(this ICollection<ParameterStateCollection> collections)
        {
            var result = new List<KeyValuePair<ComponentId, ParameterData>>();
            foreach (var collection in collections)
            {
                var parameterId = collection.ParameterId;

                foreach (var state in collection.States)
                {
                    var componentId = state.BuildComponentId(parameterId);
                    result.Add(new KeyValuePair<ComponentId, ParameterData>(componentId, state));
                }
            }

            return result;
        }

        public static IEnumerable<KeyValuePair<ComponentId, ParameterData>> BatchBuildPackage(this ICollection<ParameterStateCollection> collections)
        {
            var lookup = new GroupLookup();
            // Pairs are grouped by ParameterId and each group is sorted by channel, so channel 1
            // of a parameter always goes before channel 2 of the same parameter.
            lookup.groups = ProcessTextFile(collections).GroupBy(pair => pair.Key.ParameterId)
                .ToDictionary(
                    group => group.Key,
                    group => group.OrderBy(pair => pair.Key.Channel));

            // Groups come out in the order of DependencyOrdered, not the order of the input. A
            // ParameterId missing from DependencyOrdered is dropped from the result.
            return ParameterIdHelpers.DependencyOrdered.Where(lookup.Contains)
                .SelectMany(lookup.Get, (parameterId, pair) => pair);
        }

        /// <summary>
        ///   Builds a ParameterData object for the ComponentId.
        /// </summary>
        /// <param name="id">The ComponentId.</param>
        /// <param name="value">The ComponentState value.</param>
        /// <returns>The ParameterData object.</returns>
        public static ParameterData ChangeOptions(this ComponentId id, object value)
        {
            // Ownership-domain components carry a Domain instead of a channel, so the channel is
            // used only as the domain index.
            if (id.OwnershipDomainIdApplies)
            {
                return new OwnershipDomainData(PartitionScope.CreateDomain(id), value);
            }
            else
            {
                // Channel 0 means the component has no channel and is sent as null. Any other
                // value, for example 3, is sent as 3.
                return new ParameterChannelData((id.Channel == 0) ? null : new uint?(id.Channel), value);
            }
        }

        /// <summary>
        /// Does the generation for a Domain
        /// </summary>
        /// <param name="id">The <seealso cref="ComponentId"/> to generate the <seealso cref="Domain"/> from.</param>
        /// <returns>The new <seealso cref="Domain"/></returns>
        private static Domain CreateDomain(ComponentId id)
        {
            var domainId = id.OwnershipDomainId;

            // Only indexed domains take the component channel as their index. Both forms are
            // stamped with rootVersion.
            if (!DomainIdHelpers.IsIndexed(domainId))
            {
                return new Domain(domainId, rootVersion);
            }
            else
            {
                return new Domain(domainId, id.Channel, rootVersion);
            }
        }

        /// <summary>
        /// Builds the ComponentState collection for a single device component
        /// </summary>
        /// <param name="device">The device component.</param>
        /// <param name="value">The ComponentState value.</param>
        /// <returns>The list of ComponentIds with the ComponentState</returns>
        public static IEnumerable<ParameterStateCollection> JoinComponent(this IxsaRioComponent device, object value)
        {
            var id = device.Id;
            // Always yields exactly one collection holding one state.
            yield return new ParameterStateCollection(id.ParameterId, new ParameterData[] { id.ChangeOptions(value) });
        }

        /// <summary>
        /// Build the ComponentStateCollections from a list of ComponentIds
        /// </summary>
        /// <param name="list">the list being processed</param>
        /// <param name="groupByParameterId">true to group the entries of the list by ParameterId; false to build one collection per entry</param>
        /// <returns>the list of ComponentStates for each ParameterId</returns>
        public static IEnumerable<ParameterStateCollection> ViewPage(this List<KeyValuePair<IxsaRioComponent, object>> list, bool groupByParameterId)
        {
            if (groupByParameterId)
            {
                // One collection per ParameterId. States keep the order in which they appear in
                // the list.
                return list.GroupBy(pair => pair.Key.Id.ParameterId).Select(group => new ParameterStateCollection(group.Key, group.Select(pair => pair.Key.Id.ChangeOptions(pair.Value))));
            }
            else
            {
                // One collection per entry, so duplicate ParameterIds give separate collections.
                return list.Select(pair => new ParameterStateCollection(pair.Key.Id.ParameterId, new List<ParameterData> { pair.Key.Id.ChangeOptions(pair.Value) }));
            }
        }

        #endregion

        /// <summary>
        /// The ordered component states grouped by ParameterId
        /// </summary>
        private sealed class GroupLookup
        {
            public Dictionary<ParameterId, System.Linq.IOrderedEnumerable<KeyValuePair<ComponentId, ParameterData>>> groups;

            /// <summary>
            /// Used as the Where filter so that Get never looks up a ParameterId with no group,
            /// which would throw KeyNotFoundException.
            /// </summary>
            public bool Contains(ParameterId parameterId) => this.groups.ContainsKey(parameterId);

            public IEnumerable<KeyValuePair<ComponentId, ParameterData>> Get(ParameterId parameterId) => this.groups[parameterId];
        }

    }
}
