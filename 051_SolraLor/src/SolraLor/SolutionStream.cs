/*
 * Keeps a one-to-one pairing of registered addresses in two dictionaries, one from source to
 * target and one back, and resolves domains from either side through a PaneQueue resolver. A batch
 * redirection runs each pair through CloseDevice and collects the rejected sources. Removal drops
 * every pair with an end that matches an address. Accepted pairs raise lineID and removed ones
 * raise sessionID, each with the source and target domains. No locking happens here; DialogContext
 * wraps these calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;

namespace SolraLor
{
    internal sealed class SolutionStream
    {
        private readonly PaneQueue resolver;

        public SolutionStream(PaneQueue resolver)
        {
            this.resolver = resolver;
        }

        /// <summary>
        /// Both dictionaries are copied, so the new instance starts with the same pairs but
        /// diverges afterwards; event subscribers are not carried over.
        /// </summary>
        public SolutionStream(SolutionStream other)
        {
            resolver = other.resolver;
            mappings = new Dictionary<Address, Address>(other.mappings);
            reverseMappings = new Dictionary<Address, Address>(other.reverseMappings);
        }

        internal static readonly SeverityTraceSource activePath = Domain.pathInstance;

        /// <summary>
        /// A pair is rejected when either address has no domain, or when either address already
        /// appears on either side of any pair. So an address belongs to at most one pair. Example:
        /// after mapping A to B, mapping B to C fails because B is already a reverse key.
        /// </summary>
        public bool CloseDevice(Address source, Address target)
        {
            activePath.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", source, target);

            Domain domain = resolver.Get(source);
            if (domain == null)
            {
                activePath.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, source);
                return false;
            }

            Domain originalDomain = resolver.Get(target);
            if (originalDomain == null)
            {
                activePath.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, target);
                return false;
            }

            if (mappings.ContainsKey(source) || reverseMappings.ContainsKey(source))
            {
                activePath.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", source, target, source);
                return false;
            }
            if (mappings.ContainsKey(target) || reverseMappings.ContainsKey(target))
            {
                activePath.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", domain, originalDomain, originalDomain);
                return false;
            }

            activePath.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", domain, originalDomain);

            // Both dictionaries are written together so that SortServer and RemoveControl stay
            // inverse lookups.
            mappings[source] = target;
            reverseMappings[target] = source;

            OnMapped(new MappingEventArgs(domain, originalDomain));
            return true;
        }

        /// <summary>
        /// Pairs are tried in the dictionary's enumeration order, and each accepted pair takes
        /// effect at once, so a later pair that conflicts with an earlier one is the one rejected.
        /// ToList forces the lazy chain to run at all.
        /// </summary>
        public List<Address> DisposeToolbox(Dictionary<Address, Address> redirections)
        {
            return redirections.Select(PairWithKey)
                .Select(PairWithTarget)
                .Where(IsRejected)
                .Select(GetSourceAddress)
                .ToList();
        }

        /// <summary>
        /// A mapped source resolves to its target's domain, and any other address resolves to its
        /// own domain.
        /// </summary>
        public Domain SortServer(Address address)
        {
            if (!mappings.ContainsKey(address)) return resolver.Get(address);

            return resolver.Get(mappings[address]);
        }

        public Domain RemoveControl(Address address)
        {
            if (!reverseMappings.ContainsKey(address)) return resolver.Get(address);

            return resolver.Get(reverseMappings[address]);
        }

        public bool QuotePciture(Address address)
        {
            bool result = false;
            // ToArray snapshots the matching keys before Unmap removes entries, because changing a
            // dictionary while enumerating its keys throws.
            foreach (Address keyToRemove in mappings.Keys.Where(address.EqualsOrNests).ToArray())
            {
                Address valueToRemove = mappings[keyToRemove];
                Unmap(keyToRemove, valueToRemove);
                result = true;
            }
            // This second pass catches pairs matched only on their target; pairs removed in the
            // first pass are already gone from reverseMappings.
            foreach (Address keyToRemove in reverseMappings.Keys.Where(address.EqualsOrNests).ToArray())
            {
                Address valueToRemove = reverseMappings[keyToRemove];
                Unmap(valueToRemove, keyToRemove);
                result = true;
            }
            return result;
        }

        private void Unmap(Address source, Address target)
        {
            activePath.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", source, target);

            mappings.Remove(source);
            reverseMappings.Remove(target);

            Domain domain = resolver.Get(source);
            Domain originalDomain = resolver.Get(target);
            // The entries are removed in every case, but the event fires only when both addresses
            // still resolve to domains.
            if (domain != null && originalDomain != null) OnUnmapped(new MappingEventArgs(domain, originalDomain));
        }

        public event EventHandler<MappingEventArgs> lineID;

        private void OnMapped(MappingEventArgs args)
        {
            // The delegate is copied to a local so that a subscriber leaving between the null
            // check and the call cannot cause a null invocation.
            EventHandler<MappingEventArgs> handler = lineID;
            if (handler != null) handler(this, args);
        }

        public event EventHandler<MappingEventArgs> sessionID;

        private void OnUnmapped(MappingEventArgs args)
        {
            EventHandler<MappingEventArgs> handler = sessionID;
            if (handler != null) handler(this, args);
        }

        private static DeploymentTable<KeyValuePair<Address, Address>, Address> PairWithKey(KeyValuePair<Address, Address> redirection)
        {
            return new DeploymentTable<KeyValuePair<Address, Address>, Address>(redirection, redirection.Key);
        }

        private static ToolbarQueue<DeploymentTable<KeyValuePair<Address, Address>, Address>, Address> PairWithTarget(DeploymentTable<KeyValuePair<Address, Address>, Address> entry)
        {
            return new ToolbarQueue<DeploymentTable<KeyValuePair<Address, Address>, Address>, Address>(entry, entry.pair.Value);
        }

        /// <summary>
        /// Because this calls CloseDevice, filtering for rejections also performs the mapping for
        /// every pair that succeeds.
        /// </summary>
        private bool IsRejected(ToolbarQueue<DeploymentTable<KeyValuePair<Address, Address>, Address>, Address> entry)
        {
            return !CloseDevice(entry.g().mappedAddress, entry.reverseMappedAddress);
        }

        private static Address GetSourceAddress(ToolbarQueue<DeploymentTable<KeyValuePair<Address, Address>, Address>, Address> entry)
        {
            return entry.g().mappedAddress;
        }

        /// <summary>
        /// CloseDevice keeps every address in at most one entry across both dictionaries.
        /// </summary>
        private readonly Dictionary<Address, Address> mappings = new Dictionary<Address, Address>();
        private readonly Dictionary<Address, Address> reverseMappings = new Dictionary<Address, Address>();
    }
}
