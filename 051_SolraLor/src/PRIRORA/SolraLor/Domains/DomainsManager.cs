using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Domains
{
    /// <summary>
    /// Manages the domains registered on the local device, their grouping and name
    /// resolution, and notifies about registration and property changes.
    /// </summary>
    public sealed class DomainsManager
    {
        internal DomainsManager()
        {
            RegisterLocalHost(Singleton<LocalHostProviderManager>.Instance.LocalHostProvider);
        }

        // Shall be of same instance for all components in a device
        internal static readonly SeverityTraceSource traceSource = NetManager.s_traceSource;
        private object RegistrationLock
        {
            get { return CoreComponentsImporter.NetTableProvider.RegistrationLock; }
        }

        private NetTable Table
        {
            get { return CoreComponentsImporter.NetTableProvider.NetTable; }
        }
        private HostsManager Hosts
        {
            get { return CoreComponentsImporter.HostsManager; }
        }

        private void RegisterLocalHost(IProvidesLocalHost provider)
        {
            // The local host is marked online and its device ID is set as the local device before
            // registering, so the table knows the local device while the host is added.
            Host localHost = provider.LocalHost;
            localHost.NetStatus = NetworkStatus.Online;
            Table.LocalDeviceId = localHost.DeviceID;
            RegisterDomain(localHost);
            // Grouping is applied after registration because AssignToGroup fails for an address
            // not yet in the table.
            AssignToGroup(localHost.Address, provider.HostGroupingId);
            // The name is applied last and only when a name provider instance exists.
            ApplyLocalHostName();
        }
        private void ApplyLocalHostName()
        {
            Domain localHost = GetDomain(new Address(Table.LocalId));
            if (localHost != null && Singleton<LocalHostNameProvider>.Instance != null)
            {
                localHost.Name = Singleton<LocalHostNameProvider>.Instance.LocalHostName;
            }
        }

        private bool TryRegisterDomain(Domain domain)
        {
            PriroraAssert.Assert(domain != null);
            if (Table.DomainExists(domain.Address))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Not registering \"{0}\" (already registered)", domain);
                return false;
            }
            Host host = domain as Host;
            if (host != null)
            {
                // Registration of a host stops here when the hosts manager refuses it, before
                // anything is added to the table or any event is raised.
                if (!Hosts.Register(host))
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Can not register \"{0}\"", host);
                    return false;
                }
                GroupingID newGroupingId = host.GroupingID;
                // A host whose grouping ID collides with a registered entry keeps its group name
                // but is moved to the first free index, so indices stay unique within a group. The
                // lookup runs before Table.Add, so the host cannot collide with itself.
                if (newGroupingId != null && LookupGroupingId(newGroupingId) != null)
                {
                    AssignFreeIndexInGroup(host, newGroupingId.GroupName);
                }
            }
            traceSource.TraceEvent(TraceEventType.Information, 0, "Registering \"{0}\"", domain);
            if (!Table.Add(domain))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to register \"{0}\"", domain);
                return false;
            }
            // Subscriptions are made only after a successful Add and after DomainRegistered, so
            // change notifications are never forwarded for a domain that failed to register.
            DomainRegistered?.Invoke(this, new RegistrationEventArgs<Address>(domain.Address));
            foreach (Domain subDomain in DomainEnumerableExtensions.GetAllDomains(domain))
            {
                Subscribe(subDomain);
            }
            return true;
        }
        private bool NotifyDeregistrationRequested(Domain domain)
        {
            PriroraAssert.Assert(domain != null);
            DomainDeregistrationRequested?.Invoke(this, new RegistrationEventArgs<Address>(domain.Address));
            return true;
        }
        private bool DeregisterDomain(Domain domain)
        {
            PriroraAssert.Assert(domain != null);
            // For hosts the stream is disposed and change handlers are detached before
            // DomainToBeDeregistered, so property events raised during teardown are no longer
            // forwarded. DomainUnregistered is raised even when Table.Remove fails, and the method
            // always returns true.
            if (domain is Host)
            {
                Hosts.Deregister(domain as Host);
            }
            Unsubscribe(domain);
            RegistrationEventArgs<Address> data = new RegistrationEventArgs<Address>(domain.Address);
            DomainToBeDeregistered?.Invoke(this, data);
            if (!Table.Remove(domain.Address))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to remove \"{0}\" from table.", domain);
            }
            DomainUnregistered?.Invoke(this, data);
            return true;
        }

        private void Subscribe(Domain domain)
        {
            PriroraAssert.Assert(domain != null);
            domain.IDHasChanged += OnDomainChanged;
            IGroupable groupable = domain as IGroupable;
            if (groupable != null)
            {
                groupable.GroupingIDChanged += OnDomainGroupingIdChanged;
            }
        }
        private void Unsubscribe(Domain domain)
        {
            PriroraAssert.Assert(domain != null);
            domain.IDHasChanged -= OnDomainChanged;
            IGroupable groupable = domain as IGroupable;
            if (groupable != null)
            {
                groupable.GroupingIDChanged -= OnDomainGroupingIdChanged;
            }
        }

        /// <summary>
        /// Registers a domain to this device.
        /// </summary>
        /// <param name="domain">The domain that is to be registered.</param>
        /// <returns>
        /// <c>true</c> if successful (unless the domain already was registered then
        /// <c>false</c> is returned);
        /// otherwise <c>false</c> is returned.
        /// </returns>
        public bool RegisterDomain(Domain domain)
        {
            PriroraAssert.Assert(domain != null);
            // All table changes go through the shared registration lock of the table provider, so
            // registration and deregistration from different components are serialised.
            lock (RegistrationLock)
            {
                return TryRegisterDomain(domain);
            }
        }

        /// <summary>
        /// Registers the specified domains in order of their addresses.
        /// </summary>
        /// <returns>The domains that could not be registered.</returns>
        public List<Domain> Register(params Domain[] domainsToRegister)
        {
            PriroraAssert.Assert(domainsToRegister != null);
            PriroraAssert.Assert(PriroraAssert.ForAll(domainsToRegister, d => d != null));
            List<Domain> notRegistered = new List<Domain>();
            lock (RegistrationLock)
            {
                // The where clause runs FailsToRegister as a side effect while the query is
                // enumerated by AddRange, so domains are registered in ascending QualifiedTo order
                // and only the failures end up in the list. Moving the where before the orderby
                // would still register everything, but reordering or removing the enumeration
                // would skip registration entirely.
                notRegistered.AddRange(
                    from o in domainsToRegister
                    orderby o.Address.QualifiedTo
                    where FailsToRegister(o)
                    select o
                    );
            }
            return notRegistered;
        }

        public List<Domain> Deregister(params Address[] addresses)
        {
            List<Domain> domainDeregisteredAll = new List<Domain>();
            lock (RegistrationLock)
            {
                foreach (Domain domain in
                    from d in addresses.Select(GetDomain)
                    where d != null
                    select d)
                {
                    NotifyDeregistrationRequested(domain);
                    IHasSubDomains parent = domain as IHasSubDomains;
                    if (parent != null)
                    {
                        // Nested domains are snapshotted with ToArray before any removal so the
                        // table is not modified while being walked, then deregistered in
                        // descending QualifiedTo order, the reverse of registration order, before
                        // the parent itself is removed. The Where runs TryDeregister lazily, so
                        // the actual removals happen inside AddRange.
                        IEnumerable<Domain> nestedDeregistered = HasSubDomainsExtensions.GetNestedDomains(parent).ToArray()
                            .OrderBy(d => d.Address.QualifiedTo)
                            .Reverse()
                            .Where(TryDeregister);
                        domainDeregisteredAll.AddRange(nestedDeregistered);
                    }
                    if (DeregisterDomain(domain))
                    {
                        domainDeregisteredAll.Add(domain);
                    }
                }
                return domainDeregisteredAll;
            }
        }

        public Domain[] DeregisterNestedDomains(Address address)
        {
            lock (RegistrationLock)
            {
                // NotifyDeregistrationRequested always returns true, so every nested domain is
                // notified and then deregistered in the order the query returns them.
                return Table.GetNestedDomains(address, IoStyle.None, Signals.None)
                    .Where(NotifyDeregistrationRequested).Where(DeregisterDomain).ToArray();
            }
        }

        public IRedirectsDomains Redirector
        {
            get { return Table.DomainRedirector; }
        }
        public IRegistersAffinities AffinityRegistry
        {
            get { return Table.AffinityRegistry; }
        }
        public Domain GetDomain(Address address)
        {
            return Table.GetDomain(address);
        }
        public Domain[] GetSubDomains(Address address, IoStyle ioStyle = IoStyle.None, Signals signals = Signals.None)
        {
            // A null result becomes an empty array, so callers never receive null.
            return Table.GetSubDomains(address, ioStyle, signals) ?? new Domain[0];
        }
        public Domain[] GetNestedDomains(Address address, IoStyle ioStyle = IoStyle.None, Signals signals = Signals.None)
        {
            return Table.GetNestedDomains(address, ioStyle, signals) ?? new Domain[0];
        }
        public Address Resolve(DomainName domainName, IoStyle ioStyle = IoStyle.None)
        {
            PriroraAssert.Assert(domainName != null);
            return Table.Resolve(domainName, ioStyle);
        }
        /// <summary>
        /// Name resolution is tried first; a FullyMasked result means no name matched, so the
        /// string is then parsed as an address, which is accepted only when a domain is registered
        /// there. FullyMasked is returned for every failure.
        /// </summary>
        public Address Resolve(string arbitraryString)
        {
            PriroraAssert.Assert(arbitraryString != null);
            Address address = Table.Resolve(arbitraryString, Address.FullyMasked);
            if (!address.IsFullyMasked)
            {
                return address;
            }
            if (Address.TryParse(arbitraryString, out address))
            {
                if (Table.GetDomain(address) == null)
                {
                    return Address.FullyMasked;
                }
                return address;
            }
            return Address.FullyMasked;
        }
        public DomainName Lookup(Address address)
        {
            return Table.Lookup(address);
        }

        /// <summary>
        /// Gets the names of the groups present in this device.
        /// </summary>
        public string[] GroupNames
        {
            get
            {
                try
                {
                    // Domains without a grouping ID contribute a null name, which Distinct keeps
                    // as one entry, so the result can contain null.
                    return (from groupName in
                                (from o in Table.GetGroupables()
                                 select o.GroupingID != null ? o.GroupingID.GroupName : null).Distinct()
                            orderby groupName
                            select groupName).ToArray();
                }
                catch (ArgumentNullException)
                {
                    PriroraAssert.Assert(false);
                    return null;
                }
                catch (NullReferenceException)
                {
                    PriroraAssert.Assert(false);
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets all the groups and their grouped domains.
        /// </summary>
        public Dictionary<string, Dictionary<Index, Domain>> AllGroups
        {
            get
            {
                // Entries with no grouping ID are left out. ToDictionary on the indices throws
                // ArgumentException if two domains in one group share an index.
                return (from entry in
                            (from o in Table.GetGroupables()
                             select new { groupableDomain = o, data = new { Id = o.GroupingID, Domain = o as Domain } })
                        where entry.data.Id != null
                        group entry.groupableDomain by entry.data.Id.GroupName into grouped
                        orderby grouped.Key
                        select grouped).
                        ToDictionary(
                            g => g.Key,
                            g => g.ToDictionary(o => o.GroupingID.Index, o => o as Domain)
                            );
            }
        }

        /// <summary>
        /// Get the domains belonging to a specific group.
        /// </summary>
        /// <param name="groupName">The name of the group.</param>
        /// <returns>The domains belonging to the specified group.</returns>
        public Dictionary<Index, Domain> GetGroup(string groupName)
        {
            PriroraAssert.Assert(groupName != null);
            // Throws ArgumentException if two domains in the group share an index.
            return (from o in Table.GetGroupables()
                    select new { groupingId = o.GroupingID, domain = o as Domain } into entry
                    where entry.groupingId != null && entry.groupingId.GroupName == groupName
                    select entry).ToDictionary(e => e.groupingId.Index, e => e.domain);
        }

        /// <summary>
        /// Gets the indices of those domains belonging to a specific group.
        /// </summary>
        /// <param name="groupName">The name of the group.</param>
        /// <returns>The local indices of the domains in the specified group.</returns>
        public HashSet<int> GetIndicesInGroup(string groupName)
        {
            PriroraAssert.Assert(groupName != null);
            return new HashSet<int>(from index in GetGroup(groupName).Keys select (int)index.Value);
        }

        /// <summary>
        /// Assigns an existing domain to the specified group.
        /// </summary>
        /// <param name="address">The address to the existing the domain.</param>
        /// <param name="newGroupingId">The ID for the new group.</param>
        /// <returns>
        /// <c>True</c> if the operation succeeded (which it for instance will not
        /// if the group index is already taken); otherwise <c>false</c> is returned.
        /// </returns>
        /// <remarks>
        /// If the ID of the new group is the default ID, the domain will be assigned
        /// an automatically generated ID.
        /// </remarks>
        public bool AssignToGroup(Address address, GroupingID newGroupingId)
        {
            PriroraAssert.Assert(newGroupingId != null);
            Domain domain = Table.GetDomain(address);
            if (domain == null)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Address '{0}' not registered: can not assign to group {1}", address, newGroupingId);
                return false;
            }
            IGroupable groupable = domain as IGroupable;
            if (groupable == null)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Domain '{0}' is not groupable: can not assign to group {1}", domain, newGroupingId);
                return false;
            }
            // A non-default index must be free in the target group or the call fails without
            // changing anything. The default index instead asks for the lowest free index.
            if (newGroupingId.Index != GroupingID.DefaultIndex)
            {
                if (LookupGroupingId(newGroupingId) != null)
                {
                    return false;
                }
                groupable.GroupingID = newGroupingId;
                return true;
            }
            AssignFreeIndexInGroup(groupable, newGroupingId.GroupName);
            return true;
        }

        /// <summary>
        /// Change the index in group for on existing domain.
        /// </summary>
        /// <param name="address">The address to the existing domain.</param>
        /// <param name="indexInGroup">The new index.</param>
        /// <returns>
        /// <c>True</c> if the opertion succeded (which it for instance will not
        /// if the address does not correspond to an existing domain or the domain
        /// is not groupable); otherwise <c>false</c> is returned.
        /// </returns>
        public bool ChangeIndexInGroup(Address address, Index indexInGroup)
        {
            Domain domain = Table.GetDomain(address);
            if (domain == null)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Address '{0}' not registered: can not change group index to {1}", address, indexInGroup);
                return false;
            }
            IGroupable groupable = domain as IGroupable;
            if (groupable == null)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Domain '{0}' is not groupable: can not assign to index {1}", domain, indexInGroup);
                return false;
            }
            if (groupable.GroupingID == null)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Domain '{0}' has no group: can not assign to index {1}", domain, indexInGroup);
                return false;
            }
            // The domain keeps its group name and only the index changes; uniqueness of the new
            // index within the group is not checked here.
            GroupingID newGroupingId = new GroupingID(groupable.GroupingID.GroupName, indexInGroup);
            groupable.GroupingID = newGroupingId;
            return true;
        }

        /// <summary>
        /// Gets the domain with a specific group name.
        /// </summary>
        /// <param name="groupingId">The ID for the group.</param>
        /// <returns>
        /// The domain that has specified group ID;
        /// <c>null</c> is returned if no such could be found.
        /// </returns>
        public IGroupable LookupGroupingId(GroupingID groupingId)
        {
            // Comparison uses the == operator of GroupingID; the first match in table order is
            // returned, or null.
            return (from o in Table.GetGroupables()
                    select new { groupingId = o.GroupingID, groupable = o } into entry
                    where entry.groupingId != null && entry.groupingId == groupingId
                    select entry).FirstOrDefault()?.groupable;
        }

        /// <summary>
        /// Assigns an arbitrary index in group to the domain in the specified group
        /// such that nothing will break.
        /// </summary>
        /// <param name="groupable">The domain that is to be assigned a new index.</param>
        /// <param name="groupName">The name of the group.</param>
        private void AssignFreeIndexInGroup(IGroupable groupable, string groupName)
        {
            HashSet<int> usedIndices = GetIndicesInGroup(groupName);
            // Picks the lowest index from 1 upward not already used in the group; for used indices
            // {1, 2, 4} the result is 3. Index 0 is never chosen. If all 65535 values from 1 to
            // ushort.MaxValue are taken, First throws InvalidOperationException.
            ushort freeIndex = (ushort)(from v in Enumerable.Range(1, ushort.MaxValue)
                                        where !usedIndices.Contains(v)
                                        select v).First();
            groupable.GroupingID = new GroupingID(groupName, new Index(freeIndex));
        }

        /// <summary>
        /// Occurs when a domain is registered on this device.
        /// </summary>
        public event EventHandler<RegistrationEventArgs<Address>> DomainRegistered;

        /// <summary>
        /// Occurs when a domain has been de-registered from this device.
        /// </summary>
        public event EventHandler<RegistrationEventArgs<Address>> DomainUnregistered;

        internal event EventHandler<RegistrationEventArgs<Address>> DomainDeregistrationRequested;

        /// <summary>
        /// Occurs when a domain is about to be de-registered from this device.
        /// </summary>
        public event EventHandler<RegistrationEventArgs<Address>> DomainToBeDeregistered;

        /// <summary>
        /// Occurs when any meta-data of a registered domain changes.
        /// </summary>
        public event EventHandler<EventArgs> DomainPropertyChanged;

        /// <summary>
        /// Occurs when the name of a domain is changed.
        /// </summary>
        public event EventHandler<NameChangedEventArgs<Address>> DomainNameChanged;

        /// <summary>
        /// Occurs when the network status of a domain is changed.
        /// </summary>
        public event EventHandler<NetworkStatusEventArgs<Address>> DomainNetworkStatusChanged;

        /// <summary>
        /// Occurs when the layers of a domain are changed.
        /// </summary>
        public event EventHandler<LayersEventArgs<Address>> DomainLayersChanged;

        /// <summary>
        /// Occurs when the parameters of a domain are changed.
        /// </summary>
        public event EventHandler<PRIRORA.SolraLor.Parameters.ParametersEventArgs<Address>> DomainParametersChanged;

        /// <summary>
        /// Occurs when the grouping ID of a domain is changed.
        /// </summary>
        public event EventHandler<DomainGroupingEventArgs> DomainGroupChanged;

        private void OnDomainChanged(object sender, EventArgs e)
        {
            DomainPropertyChanged?.Invoke(this, e);
            // DomainPropertyChanged fires for every change first; then exactly one specific event
            // is raised, chosen by the runtime type of the arguments in the order name, network
            // status, parameters, layers.
            if (TryRaise<NameChangedEventArgs<Address>>(DomainNameChanged, e))
            {
                return;
            }
            if (TryRaise<NetworkStatusEventArgs<Address>>(DomainNetworkStatusChanged, e))
            {
                Domain domain = (Domain)sender;
                Address aliasedBy = domain.AliasedBy;
                // A network status change is copied onto the domain that aliases this one, if it
                // is still registered. Setting the alias status may raise this handler again for
                // the alias.
                if (aliasedBy != Domain.NoAlias)
                {
                    Domain alias = GetDomain(aliasedBy);
                    if (alias != null)
                    {
                        alias.NetStatus = domain.NetStatus;
                    }
                }
                return;
            }
            if (TryRaise<PRIRORA.SolraLor.Parameters.ParametersEventArgs<Address>>(DomainParametersChanged, e))
            {
                return;
            }
            TryRaise<LayersEventArgs<Address>>(DomainLayersChanged, e);
        }
        private void OnDomainGroupingIdChanged(object sender, GroupingIDEventArgs e)
        {
            DomainGroupChanged?.Invoke(this, new DomainGroupingEventArgs(((Domain)sender).Address, e));
        }
        /// <summary>
        /// Returns true whenever the arguments match TEventArgs, even with no subscribers, so the
        /// caller stops testing the other event types.
        /// </summary>
        private bool TryRaise<TEventArgs>(EventHandler<TEventArgs> handler, EventArgs e) where TEventArgs : EventArgs
        {
            PriroraAssert.Assert(e != null);
            if (!(e is TEventArgs))
            {
                return false;
            }
            if (handler != null)
            {
                handler(this, e as TEventArgs);
            }
            return true;
        }

        /// <summary>
        /// Tries to register the domain.
        /// </summary>
        /// <param name="domain">The domain that is to be registered.</param>
        /// <returns><c>true</c> if the domain could not be registered; <c>false</c> otherwise.</returns>
        private bool FailsToRegister(Domain domain)
        {
            return !TryRegisterDomain(domain);
        }

        /// <summary>
        /// De-registers the domain.
        /// </summary>
        /// <param name="domain">The domain that is to be de-registered.</param>
        /// <returns><c>true</c> if successful; <c>false</c> otherwise.</returns>
        private bool TryDeregister(Domain domain)
        {
            return DeregisterDomain(domain);
        }
    }
}
