/*
 * Stores a two-way mapping between original and redirected addresses and raises an event each time
 * a mapping is added or removed. Lookups go through the NetworkOptions given at construction.
 * AttachContext checks both addresses and writes both dictionaries before raising
 * containerInstance. CleanTextFile removes both entries before raising nameHandle. CloseConfig
 * runs AttachContext over a batch through the helper projections. DisableNode and ChangeMethod
 * resolve an address in each direction and fall back to the address itself. No method here takes a
 * lock; ComponentStack serializes access.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.Severity;

    internal sealed partial class EditorList
    {
        internal static readonly SeverityTraceSource dataMap = Domain.dataMap;

        private readonly NetworkOptions userDataAvailable;

        /// <summary>
        /// Invariant: every entry here has its mirror in idInstance, and an address appears in at
        /// most one mapping, on either side.
        /// </summary>
        private readonly Dictionary<Address, Address> sessionPosition = new Dictionary<Address, Address>(); // key: original address; value: redirected address

        private readonly Dictionary<Address, Address> idInstance = new Dictionary<Address, Address>(); // key: redirected address; value: original address

        public EditorList(NetworkOptions userDataAvailable)
        {
            this.userDataAvailable = userDataAvailable;
        }

        /// <summary>
        /// Copies both dictionaries into new ones and shares the same options. Event subscribers
        /// are not carried over, so the new list starts with none.
        /// </summary>
        public EditorList(EditorList that)
        {
            userDataAvailable = that.userDataAvailable;
            sessionPosition = new Dictionary<Address, Address>(that.sessionPosition);
            idInstance = new Dictionary<Address, Address>(that.idInstance);
        }

        /// <summary>
        /// Returns false and changes nothing if either address has no registered domain, or if
        /// either address already takes part in any mapping.
        /// </summary>
        public bool AttachContext(Address originalAddress, Address redirectedAddress)
        {
            dataMap.TraceEvent(
                TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", originalAddress, redirectedAddress);

            Domain originalDomain = this.userDataAvailable.Get(originalAddress);
            if (originalDomain == null)
            {
                dataMap.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", originalAddress, redirectedAddress, originalAddress);
                return false;
            }

            Domain redirectedDomain = this.userDataAvailable.Get(redirectedAddress);
            if (redirectedDomain == null)
            {
                dataMap.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", originalAddress, redirectedAddress, redirectedAddress);
                return false;
            }

            // Checking both dictionaries stops chains. With A mapped to B, mapping B to C fails
            // here because B is a key in idInstance.
            if (this.sessionPosition.ContainsKey(originalAddress) || this.idInstance.ContainsKey(originalAddress))
            {
                dataMap.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", originalAddress, redirectedAddress, originalAddress);
                return false;
            }

            if (this.sessionPosition.ContainsKey(redirectedAddress) || this.idInstance.ContainsKey(redirectedAddress))
            {
                dataMap.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", originalDomain, redirectedDomain, redirectedDomain);
                return false;
            }

            dataMap.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", originalDomain, redirectedDomain);

            // Both directions are written before the event is raised, so handlers already see the
            // new mapping.
            this.sessionPosition[originalAddress] = redirectedAddress;
            this.idInstance[redirectedAddress] = originalAddress;

            this.UnregisterProcess(new MappingEventArgs(originalDomain, redirectedDomain));

            return true;
        }

        /// <summary>
        /// Applies the pairs in the dictionary's enumeration order, so a pair can fail because an
        /// earlier pair in the same batch has claimed one of its addresses. ToList forces the whole
        /// pipeline, so every AttachContext call has run by the time this returns. The list holds
        /// the mappedAddress of each pair that failed.
        /// </summary>
        public List<Address> CloseConfig(Dictionary<Address, Address> modules)
        {
            return modules.Select(ToggleConnection)
                .Select(UncheckAddin)
                .Where(this.IncreasePane)
                .Select(DisconnectBookmark)
                .ToList();
        }

        /// <summary>
        /// With A mapped to B, DisableNode(A) returns the domain at B. An unmapped address C
        /// returns the domain at C, or whatever Get returns if C is not registered.
        /// </summary>
        public Domain DisableNode(Address address)
        {
            return !this.sessionPosition.ContainsKey(address)
                ? this.userDataAvailable.Get(address)
                : this.userDataAvailable.Get(this.sessionPosition[address]);
        }

        public Domain ChangeMethod(Address address)
        {
            // With A mapped to B, ChangeMethod(B) returns the domain at A.
            return !this.idInstance.ContainsKey(address) ? this.userDataAvailable.Get(address) : this.userDataAvailable.Get(this.idInstance[address]);
        }

        public bool FindDockingPane(Address address)
        {
            bool removed = false;

            // The keys are copied to an array first because CleanTextFile removes from the
            // dictionary being scanned, and changing it during enumeration would throw.
            foreach (var addr in this.sessionPosition.Keys.Where(address.EqualsOrNests).ToArray())
            {
                Address otherAddress = this.sessionPosition[addr];
                this.CleanTextFile(addr, otherAddress);
                removed = true;
            }

            // Mappings removed by the first loop are already gone from idInstance, so none is
            // removed twice.
            foreach (var addr in this.idInstance.Keys.Where(address.EqualsOrNests).ToArray())
            {
                Address otherAddress = this.idInstance[addr];
                this.CleanTextFile(otherAddress, addr);
                removed = true;
            }

            return removed;
        }

        /// <summary>
        /// Both entries are removed even when one of the domains is no longer registered.
        /// </summary>
        private void CleanTextFile(Address originalAddress, Address redirectedAddress)
        {
            dataMap.TraceEvent(
                TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", originalAddress, redirectedAddress);

            this.sessionPosition.Remove(originalAddress);
            this.idInstance.Remove(redirectedAddress);

            Domain originalDomain = this.userDataAvailable.Get(originalAddress);
            Domain redirectedDomain = this.userDataAvailable.Get(redirectedAddress);
            
            // In that case the mapping is dropped without raising nameHandle, so subscribers such
            // as ComponentStack never clear parameters for it.
            if (originalDomain == null || redirectedDomain == null)
            {
                return;
            }

            this.Exit(new MappingEventArgs(originalDomain, redirectedDomain));
        }
    }

    internal sealed partial class EditorList
    {
        /// <summary>
        /// Raised once for each mapping that AttachContext accepts.
        /// </summary>
        public event EventHandler<MappingEventArgs> containerInstance;

        private void UnregisterProcess(MappingEventArgs args)
        {
            // Copying the delegate to a local first prevents a handler that unsubscribes between
            // the null check and the call from causing a NullReferenceException.
            var computerMethod = this.containerInstance;
            if (computerMethod != null)
            {
                computerMethod(this, args);
            }
        }

        /// <summary>
        /// Raised for each removed mapping whose two domains can both still be looked up.
        /// </summary>
        public event EventHandler<MappingEventArgs> nameHandle;

        private void Exit(MappingEventArgs args)
        {
            var computerMethod = this.nameHandle;
            if (computerMethod != null)
            {
                computerMethod(this, args);
            }
        }
    }

    internal sealed partial class EditorList // helpers
    {
        /// <summary>
        /// First stage of the CloseConfig pipeline: pairs each input entry with its key.
        /// </summary>
        private static ActivatorTable<KeyValuePair<Address, Address>, Address> ToggleConnection(KeyValuePair<Address, Address> token)
        {
            return new ActivatorTable<KeyValuePair<Address, Address>, Address>(token, token.Key);
        }

        /// <summary>
        /// Second stage: adds the entry's value, carried in reverseMappedAddress, which becomes the
        /// target passed to AttachContext.
        /// </summary>
        private static SolutionInfo<ActivatorTable<KeyValuePair<Address, Address>, Address>, Address> UncheckAddin(
            ActivatorTable<KeyValuePair<Address, Address>, Address> tuple)
        {
            return new SolutionInfo<ActivatorTable<KeyValuePair<Address, Address>, Address>, Address>(tuple, tuple.pair.Value);
        }

        private bool IncreasePane(SolutionInfo<ActivatorTable<KeyValuePair<Address, Address>, Address>, Address> tuple)
        {
            // Calls AttachContext as a side effect inside Where and negates the result, so only
            // entries whose mapping failed pass on to DisconnectBookmark.
            return !AttachContext(tuple.g().mappedAddress, tuple.reverseMappedAddress);
        }

        /// <summary>
        /// Final stage: projects each failed entry to the address reported back to the caller.
        /// </summary>
        private static Address DisconnectBookmark(SolutionInfo<ActivatorTable<KeyValuePair<Address, Address>, Address>, Address> tuple)
        {
            return tuple.g().mappedAddress;
        }
    }
}
