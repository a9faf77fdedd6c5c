/*
 * Holds at most one resource per NetworkId in a private dictionary and exposes it through a
 * read-only indexer and enumeration. The static builders fill an instance either by projecting
 * another instance through a function or by pairing the network ids, in enum order, with a plain
 * sequence. UpdateFrom does not change the instance. It filters this instance's entries through a
 * callback and returns a new instance with the survivors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DanteDotNet;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet
{
    public class PerNetworkResources<TResource> : IEnumerable<KeyValuePair<NetworkId, TResource>>
    {
        private readonly Dictionary<NetworkId, TResource> resourceDictionary;

        public PerNetworkResources(IEnumerable<KeyValuePair<NetworkId, TResource>> resourcesByNetworkId)
        {
            PriroraAssert.Assert(resourcesByNetworkId != null, "must be supplied resourcesByNetworkId");
            // This only bounds the count by the number of enum values, so fewer resources than
            // networks is accepted. Callers use HasResourceForNetwork to find the gaps.
            PriroraAssert.Assert(resourcesByNetworkId.Count() <= Enum.GetValues(typeof(NetworkId)).Length, "must be a resource for each NetworkId");

            this.resourceDictionary = resourcesByNetworkId.ToDictionary();
        }

        public static IEnumerable<NetworkId> NetworkIds
        {
            get
            {
                // Enum.GetValues returns the values sorted by their underlying value. This order
                // drives the pairing in BuildFrom and the order of FullPerNetworkDescription.
                return Enum.GetValues(typeof(NetworkId)).Cast<NetworkId>();
            }
        }

        public static PerNetworkResources<TResource> BuildFrom<TOtherResource>(PerNetworkResources<TOtherResource> otherResources, Func<TOtherResource, TResource> resourceFactory)
        {
            PriroraAssert.Assert(otherResources != null, "otherResources != null");
            PriroraAssert.Assert(resourceFactory != null, "resourceFactory != null");

            // Only networks present in otherResources are carried over, with the factory called
            // once for each of them. Absent networks stay absent.
            var resourcesByNetworkId = NetworkIds.Where(otherResources.HasResourceForNetwork).ToDictionary(NetworkId => NetworkId, NetworkId => resourceFactory(otherResources[NetworkId]));
            return new PerNetworkResources<TResource>(resourcesByNetworkId);
        }

        public static PerNetworkResources<TResource> BuildFrom(IEnumerable<TResource> resources)
        {
            if (resources != null)
            {
                // Zip stops at the shorter sequence. With two network ids and three resources, the
                // third resource is dropped. With one resource, only the first network gets an
                // entry.
                return new PerNetworkResources<TResource>(NetworkIds.Zip(resources, (networkId, resource) => new { networkId, resource }).ToDictionary(pair => pair.networkId, pair => pair.resource));
            }
            else
            {
                // A null sequence gives every network an entry holding default(TResource), so
                // HasResourceForNetwork is true for all of them.
                return new PerNetworkResources<TResource>(NetworkIds.ToDictionary(NetworkId => NetworkId, NetworkId => default(TResource)));
            }
        }

        public TResource this[NetworkId networkId]
        {
            get
            {
                // Throws KeyNotFoundException for a network with no entry.
                return this.resourceDictionary[networkId];
            }
        }

        public bool HasResourceForNetwork(NetworkId networkId)
        {
            return this.resourceDictionary.ContainsKey(networkId);
        }

        /// <summary>
        /// Update our resources for which we have corresponding resources in otherResources.
        /// </summary>
        public PerNetworkResources<TResource> UpdateFrom<TOtherResource>(PerNetworkResources<TOtherResource> otherResources, Func<TResource, TOtherResource, bool> performUpdate)
        {
            PriroraAssert.Assert(otherResources != null, "otherResources != null");
            PriroraAssert.Assert(performUpdate != null, "performUpdate != null");

            // An entry survives only if otherResources has that network and performUpdate returns
            // true. The same resource values go into the result. ToArray runs every callback here,
            // once each, rather than on later enumeration.
            var newResourcesByNetworkId = this.Where(pair => otherResources.HasResourceForNetwork(pair.Key)).Where(pair => performUpdate(pair.Value, otherResources[pair.Key])).ToArray();
            return new PerNetworkResources<TResource>(newResourcesByNetworkId);
        }

        /// <summary>
        /// Each network with its resource, in network order, e.g. "Primary: a, Secondary: b".
        /// </summary>
        public string FullPerNetworkDescription()
        {
            // Walks NetworkIds rather than the dictionary, so the order is the enum order. A null
            // resource prints as empty text after the colon.
            return string.Join(", ", NetworkIds.Where(HasResourceForNetwork).Select(networkId => networkId + ": " + this[networkId]));
        }

        public IEnumerator<KeyValuePair<NetworkId, TResource>> GetEnumerator()
        {
            // Yields in dictionary order, which Dictionary does not guarantee to match enum order.
            return this.resourceDictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
