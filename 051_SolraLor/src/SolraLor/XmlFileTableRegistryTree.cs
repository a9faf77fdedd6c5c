/*
 * Turns an Io's index-to-address map into component domains. Each address is resolved to its
 * domain, and a Component is built from that domain's signals and summing count. All components
 * are then registered together, and after that each one is attached to its domain. The result is
 * keyed by the resolved domain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

using Utils;

using Component = PRIRORA.SolraLor.Domains.Component;


namespace SolraLor
{
    /// <summary>
    /// This class builds the component layer.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class XmlFileTableRegistryTree : FormSettingsRegistryTree
    {
        //
        // Methods
        //
        public Dictionary<Domain, Component> LoadControl
        (Io io, Dictionary<ushort, Address> addresses)
        {
            // ToDictionary keys on the resolved domain, so two addresses that resolve to the same
            // domain throw, and a null domain from GetDomain also throws as a key.
            Dictionary<Domain, Component> local =
                addresses.Select(ResolveDomain)
                         .ToDictionary(SelectDomain, intermediate => CreateComponent(io, intermediate));

            RegisterComponents(local.Values);

            // Attachment only happens after RegisterComponents returns without throwing, so no
            // component is attached unless every one was registered.
            AttachComponents(local);

            return local;
        }

        private void RegisterComponents( IEnumerable<Component> components )
        {
            Domain[] array = DomainsManager.Register(components.ToArray<Domain>()).ToArray();

            if( array.Length > 0 )
            {
                throw new InvalidOperationException("Failed to register component domains: " + array.DetachBookmark(
                    false, true, " "));
            }
        }

        private void AttachComponents( Dictionary<Domain, Component> components )
        {
            Component component; Domain domain;
            foreach( KeyValuePair<Domain, Component> pair in components )
            {
                component = pair.Value; domain = pair.Key;

                component.ProcessCommandAndTestStream(domain);
            }
        }

        private Tuple<ushort, Domain> ResolveDomain
        (KeyValuePair<ushort, Address> mapping)
        { return Tuple.Create(mapping.Key, DomainsManager.GetDomain(mapping.Value)); }

        private static Domain SelectDomain( Tuple<ushort, Domain> intermediate )
        { return intermediate.Item2; }
        
        private static Component CreateComponent(Io io, Tuple<ushort, Domain> intermediate)
        {
            ushort componentIndex = intermediate.Item1;
            Domain domain         = intermediate.Item2;
            
            // The label is one-based while componentIndex stays as given: index 0 is labelled "1"
            // and index 7 is labelled "8".
            string componentLabel   = (componentIndex + 1).ToString(CultureInfo.InvariantCulture);
            // These casts throw InvalidCastException for a domain that does not implement
            // ICarriesSignals or ISumsSignals.
            Signals carriedSignals = ((ICarriesSignals)domain).CarriedSignals;
            uint    summingCount    = ((ISumsSignals)domain).SummingCount;

            return new Component(io,                  componentIndex, componentLabel, carriedSignals,
                                 summingCount);
        }
    }
}
