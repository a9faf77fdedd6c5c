/*
 * Keeps a one-to-one mapping between addresses in two dictionaries, forward from first to second
 * and reverse from second back to first, and resolves addresses to Domain objects through a
 * FormInvokerDatabaseEditor. Creating a mapping with DisconnectStub updates both dictionaries and
 * raises variableHandle. Removing one with DisconnectToolbox and Unmap removes both entries and
 * raises idAvailable. Subscribers react to these events, so the dictionaries are already updated
 * when a handler runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal sealed class WindowSettingsDatabaseEditor
    {
        /// <summary>
        /// Invariant: forward and reverse always hold the same pairs, with key and value swapped.
        /// </summary>
        private readonly Dictionary<Address, Address> forward;
        private readonly Dictionary<Address, Address> reverse;
        private readonly FormInvokerDatabaseEditor domains;

        public WindowSettingsDatabaseEditor(FormInvokerDatabaseEditor domainsManager)
        {
            domains = domainsManager;

            forward = new Dictionary<Address, Address>();
            reverse = new Dictionary<Address, Address>();
        }
        public WindowSettingsDatabaseEditor(WindowSettingsDatabaseEditor source)
        {
            domains = source.domains;
            // Copies the entries, so later changes to either instance do not affect the other.
            forward = new Dictionary<Address, Address>(source.forward);
            reverse = new Dictionary<Address, Address>(source.reverse);
        }
        /// <summary>
        /// Keeps the source's address pairs but resolves their domains through a different manager.
        /// </summary>
        public WindowSettingsDatabaseEditor(FormInvokerDatabaseEditor domainsManager, WindowSettingsDatabaseEditor source)
        {
            domains = domainsManager;
            forward = new Dictionary<Address, Address>(source.forward);
            reverse = new Dictionary<Address, Address>(source.reverse);
        }

        internal static readonly SeverityTraceSource outputID = Domain.rootTimerAndfirstLog;

        /// <summary>
        /// Returns a copy of the forward pairs, so callers cannot change the internal map.
        /// </summary>
        public Dictionary<Address, Address> SortStream
        {
            get { return new Dictionary<Address, Address>(forward); }
        }

        /// <summary>
        /// Maps first to second only if both resolve to a domain and neither already appears as a
        /// key in either dictionary, so each address belongs to at most one pair. Returns false and
        /// logs an error otherwise.
        /// </summary>
        public bool DisconnectStub(Address first, Address second)
        {
            outputID.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", first, second);

            Domain outDomain = domains.Get(first);
            if (outDomain == null)
            {
                outputID.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", first, second, first);
                return false;
            }

            Domain inDomain = domains.Get(second);
            if (inDomain == null)
            {
                outputID.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", first, second, second);
                return false;
            }

            if (forward.ContainsKey(first) || reverse.ContainsKey(first))
            {
                outputID.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", first, second, first);
                return false;
            }
            if (forward.ContainsKey(second) || reverse.ContainsKey(second))
            {
                outputID.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", outDomain, inDomain, inDomain);
                return false;
            }

            outputID.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", outDomain, inDomain);

            // Both directions are written before the event fires, so handlers see the finished
            // mapping.
            forward[first] = second;
            reverse[second] = first;
            OnMapped(new MappingEventArgs(outDomain, inDomain));
            return true;
        }
        /// <summary>
        /// Each pair is wrapped, and DisconnectStub is called with the wrapper's mappedAddress and
        /// reverseMappedAddress. Where keeps the entries it refuses, so accepted pairs are mapped
        /// as a side effect and only refused addresses are returned. ToList forces this to run, and
        /// an empty dictionary maps nothing.
        /// </summary>
        public List<Address> TestEmulator(Dictionary<Address, Address> pairs)
        {
            return pairs.Select(pair => new SolutionTableDatabaseEditor<KeyValuePair<Address, Address>, Address>(pair, pair.Key))
                            .Select(entry => new DomainSiteDatabaseEditor<SolutionTableDatabaseEditor<KeyValuePair<Address, Address>, Address>, Address>(entry, entry.pair.Value))
                            .Where(entry => !DisconnectStub(entry.br().mappedAddress, entry.reverseMappedAddress))
                            .Select(entry => entry.br().mappedAddress)
                            .ToList();
        }
        /// <summary>
        /// Returns the domain mapped from the address, or the address's own domain when it has no
        /// forward entry.
        /// </summary>
        public Domain ExtractBuilder(Address address)
        {
            return !forward.ContainsKey(address) ? domains.Get(address) : domains.Get(forward[address]);
        }
        /// <summary>
        /// Returns the domain mapped to the address, or the address's own domain when it has no
        /// reverse entry.
        /// </summary>
        public Domain CloneQueue(Address address)
        {
            return !reverse.ContainsKey(address) ? domains.Get(address) : domains.Get(reverse[address]);
        }
        /// <summary>
        /// The address is looked up as a first and as a second, so either end of a pair removes the
        /// whole pair. Returns false when neither dictionary holds it.
        /// </summary>
        public bool DisconnectToolbox(Address address)
        {
            bool found = false;

            Address mappedAddress;
            if (forward.TryGetValue(address, out mappedAddress))
            {
                Unmap(address, mappedAddress);
                found = true;
            }

            Address originalAddress;
            if (reverse.TryGetValue(address, out originalAddress))
            {
                Unmap(originalAddress, address);
                found = true;
            }

            return found;
        }
        /// <summary>
        /// Entries are removed even if a domain no longer resolves, but the event is then skipped,
        /// so subscribers hear nothing for that pair.
        /// </summary>
        private void Unmap(Address first, Address second)
        {
            outputID.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", first, second);
            forward.Remove(first);
            reverse.Remove(second);

            Domain domain = domains.Get(first);
            Domain otherDomain = domains.Get(second);
            if (domain != null && otherDomain != null)
                OnUnmapped(new MappingEventArgs(domain, otherDomain));
        }

        public event EventHandler<MappingEventArgs> variableHandle;
        private void OnMapped(MappingEventArgs e)
        {
            // Copies the delegate to a local first, so an unsubscribe between the null check and
            // the call cannot leave it null.
            EventHandler<MappingEventArgs> handler = variableHandle;
            if (handler != null)
                handler(this, e);
        }
        public event EventHandler<MappingEventArgs> idAvailable;
        private void OnUnmapped(MappingEventArgs e)
        {
            EventHandler<MappingEventArgs> handler = idAvailable;
            if (handler != null)
                handler(this, e);
        }
    }
}
