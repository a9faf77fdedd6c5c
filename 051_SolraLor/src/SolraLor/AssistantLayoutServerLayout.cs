/*
 * Builds Component domains for one Io from an index-to-address map, then registers and attaches
 * them through the DomainsManager. Each address is resolved to its Domain, and a Component is
 * created from that Domain's carried signals and summing count. The whole batch is registered
 * next, and only after that is each Component handed its source Domain through SelectActivator.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.Linq;
    using Utils;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;

    [PartCreationPolicy(CreationPolicy.Shared), Export]
    internal sealed class AssistantLayoutServerLayout : ToolboxTableServerLayout
    {
        public AssistantLayoutServerLayout()
        {
        }

        public Dictionary<Domain, Component> DisconnectAspect(Io io, Dictionary<ushort, Address> addressesByIndex)
        {
            Dictionary<Domain, Component> components;

            // ToDictionary throws if two indices resolve to the same Domain, or if a Domain is
            // null, so the call then fails before anything is registered.
            components = addressesByIndex.Select(ResolveDomain).ToDictionary<Tuple<ushort, Domain>, Domain, Component>(GetDomain, pair => CreateComponent(io, pair));
            this.RegisterComponents(components.Values);
            this.AttachComponents(components);
            return components;
        }

        static Component CreateComponent(Io io, Tuple<ushort, Domain> pair)
        {
            ushort index = pair.Item1;
            Domain domain;

            domain = pair.Item2;
            // Names are one-based: index 0 becomes "1" and index 4 becomes "5"; the addition is
            // done as int, so index 65535 gives "65536".
            string name = (index + 1).ToString(CultureInfo.InvariantCulture);
            // These explicit casts throw InvalidCastException when the resolved Domain does not
            // implement the signal interfaces.
            Signals signals = ((ICarriesSignals)domain).CarriedSignals;
            uint summingCount = ((ISumsSignals)domain).SummingCount;
            Component component = new Component(io, index, name, signals, summingCount);
            return component;
        }

        void RegisterComponents(IEnumerable<Component> components)
        {
            // The result is treated as the set of failed domains; a non-empty result throws here,
            // so AttachComponents is skipped.
            Domain[] failed = this.DomainsManager.Register(components.ToArray<Domain>()).ToArray();

            if (failed.Length != 0)
            {
                throw new InvalidOperationException("Failed to register component domains: " + ToolboxOptionsServerLayout.SearchPartition<Domain>(failed, false, true));
            }
        }

        void AttachComponents(Dictionary<Domain, Component> components)
        {
            foreach (KeyValuePair<Domain, Component> entry in components)
            {
                entry.Value.SelectActivator(entry.Key);
            }
        }

        Tuple<ushort, Domain> ResolveDomain(KeyValuePair<ushort, Address> entry)
        {
            Tuple<ushort, Domain> pair = new Tuple<ushort, Domain>(entry.Key, DomainsManager.GetDomain(entry.Value));
            return pair;
        }

        static Domain GetDomain(Tuple<ushort, Domain> pair)
        {
            Domain domain = pair.Item2;
            return domain;
        }
    }
}
