/*
 * Creates and registers the component domains of an Io, and defines the base class that gives
 * these layout helpers their domains manager. TreeNodeLayout resolves each indexed address to its
 * domain and builds one Component per domain. It registers the components as a batch and only then
 * calls DisposeMenu on each component with its source domain. LineConverter fetches
 * CoreComponentsImporter.DomainsManager on every access instead of caching it.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

#endregion

namespace SolraLor {
    sealed class TreeNodeLayout : LineConverter {
        public TreeNodeLayout()
        {

        }
        public Dictionary<Domain, Component> QuoteSolution(
            Io io, Dictionary<ushort, Address> addressesByIndex)
        {
            // The result is keyed by domain, so two addresses that resolve to the same domain make
            // ToDictionary throw.
            Dictionary<Domain, Component> dictionary =
                addressesByIndex.Select(i => Tuple.Create(i.Key, UpdateQueue.GetDomain(i.Value)))
                    .ToDictionary(i => i.Item2, i => CreateComponent(io, i));
            RegisterComponents(dictionary.Values);
            AttachComponents(dictionary);
            return dictionary;
        }
        static Component CreateComponent(
            Io io, Tuple<ushort, Domain> indexedDomain)
        {
            ushort item = indexedDomain.Item1;
            Domain item2 = indexedDomain.Item2;
            // The component keeps the zero-based index but is named one-based, so index 0 is named
            // "1".
            string componentName = (item + 1).ToString(CultureInfo.InvariantCulture);
            // The domain must implement both ICarriesSignals and ISumsSignals, or these casts
            // throw.
            Signals captured = ((ICarriesSignals)item2).CarriedSignals;
            uint summingCount = ((ISumsSignals)item2).SummingCount;
            return new Component(io, item, componentName, captured, summingCount);
        }
        void RegisterComponents(IEnumerable<Component> components)
        {
            // Any domains handed back by Register are treated as failures and abort the call with
            // their names.
            Domain[] array = UpdateQueue.Register(components.ToArray<Domain>()).ToArray();
            if (array.Length != 0) {
                throw new InvalidOperationException(
                    "Failed to register component domains: " + array.AsString(false, true, " "));
            }
        }
        void AttachComponents(Dictionary<Domain, Component> componentsByDomain)
        {
            foreach (KeyValuePair<Domain, Component> keyValuePair in componentsByDomain) {
                Component value = keyValuePair.Value;
                Domain key = keyValuePair.Key;
                // Each component is passed its own source domain, and this runs only after the
                // whole batch registered.
                value.DisposeMenu(key, false);
            }
        }
    }
    abstract class LineConverter {
        protected LineConverter()
        {

        }
        protected DomainsManager UpdateQueue {
            get {
                return CoreComponentsImporter.DomainsManager;
            }
        }
    }
}
