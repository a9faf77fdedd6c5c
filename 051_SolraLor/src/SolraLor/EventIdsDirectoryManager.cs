/*
 * Builds one Component per indexed address of an Io. Each address is resolved to its Domain, a
 * component is created from that domain's signal data, all components are registered in one batch,
 * and only then is each component attached to its domain. GroupEventArgsDirectoryManager gives
 * every subclass the shared domains manager through DetachPackage.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SolraLor
{
    internal sealed class OutlineSerializerDirectoryManager : GroupEventArgsDirectoryManager
    {
        public OutlineSerializerDirectoryManager()
        {

        }

        public Dictionary<Domain, Component> SortStore(Io io, Dictionary<ushort, Address> addresses)
        {
            var factory = new ComponentFactory()
            {
                owner = this,
                io = io
            };

            // The resolved domains are the keys, so two addresses resolving to the same domain
            // make ToDictionary throw, and a null domain throws as a null key.
            var store = addresses.Select(factory.ResolveDomain)
                .ToDictionary(indexedDomain => indexedDomain.Item2, factory.BuildComponent);

            // Registration comes first, so a failed batch throws before any component is attached
            // to its domain.
            RegisterComponents(store.Values);

            AttachComponents(store);

            return store;
        }

        private sealed class ComponentFactory
        {
            public OutlineSerializerDirectoryManager owner;
            public Io io;

            public Tuple<ushort, Domain> ResolveDomain(KeyValuePair<ushort, Address> indexedAddress)
            {
                return Tuple.Create(indexedAddress.Key,
                    owner.DetachPackage.GetDomain(indexedAddress.Value));
            }

            public Component BuildComponent(Tuple<ushort, Domain> indexedDomain)
            {
                return CreateComponent(io, indexedDomain);
            }
        }

        private static Component CreateComponent(Io io, Tuple<ushort, Domain> indexedDomain)
        {
            var index = indexedDomain.Item1;
            var domain = indexedDomain.Item2;

            // The name is the one-based index written as invariant text: index 0 becomes "1"
            // whatever the current culture.
            var componentName = (index + 1).ToString(CultureInfo.InvariantCulture);

            // Both casts throw InvalidCastException when the domain does not implement
            // ICarriesSignals or ISumsSignals.
            var carriedSignalTypes = ((ICarriesSignals)domain).CarriedSignals;
            var summingCount = ((ISumsSignals)domain).SummingCount;

            return new Component(io, index, componentName, carriedSignalTypes, summingCount);
        }

        private void RegisterComponents(IEnumerable<Component> components)
        {
            var failed = DetachPackage.Register(components.ToArray())
                .ToArray();
            if (failed.Length > 0)
            {
                throw new InvalidOperationException("Failed to register component domains: " +
                    failed.AsString(false, true, " "));
            }
        }

        private void AttachComponents(Dictionary<Domain, Component> components)
        {
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var pair in components)
            {
                var component = pair.Value;
                var domain = pair.Key;
                component.CopyDriveAndReplaceDomain(domain);
            }
        }
    }

    internal abstract class GroupEventArgsDirectoryManager
    {
        protected GroupEventArgsDirectoryManager()
        {

        }

        protected DomainsManager DetachPackage
        {
            get
            {
                // The manager is read on every access from the static CoreComponentsImporter, so
                // all managers deriving from this class use the same DomainsManager.
                return CoreComponentsImporter.DomainsManager;
            }
        }
    }
}
