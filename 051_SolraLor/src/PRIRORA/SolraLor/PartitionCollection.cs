using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor {
  /// <summary>
  /// Contains a collection of domains.
  /// </summary>
  internal sealed class PartitionCollection {
    /// <summary>
    /// Shares the trace source of Domain so mapping traces land in the same listeners.
    /// </summary>
    internal static readonly SeverityTraceSource traceSource = Domain.pathCount;
    readonly Dictionary<Address, Address> map;

    /// <summary>
    /// Keyed by target so a target can be traced back to its source and a second mapping onto it is
    /// refused.
    /// </summary>
    readonly Dictionary<Address, Address> reverseMap;
    readonly MenuItemAttribute domains;

    /// <summary>
    /// Construct an empty collection with no parent collection.
    /// </summary>
    public PartitionCollection(MenuItemAttribute domains) {
      this.domains = domains;
      this.map = new Dictionary<Address, Address>();
      this.reverseMap = new Dictionary<Address, Address>();
    }

    /// <summary>
    /// Construct a copy of a collection with no parent collection.
    /// </summary>
    public PartitionCollection(PartitionCollection other) {
      // The domain directory is shared, while both maps are copied so later changes to either
      // collection stay separate.
      this.domains = other.domains;
      this.map = new Dictionary<Address, Address>(other.map);
      this.reverseMap = new Dictionary<Address, Address>(other.reverseMap);
    }

    /// <summary>
    /// Construct a collection with a parent.
    /// </summary>
    public PartitionCollection(MenuItemAttribute domains, PartitionCollection parent) {
      this.domains = domains;
      // Starts from the parent's mappings at construction time; later changes in the parent are
      // not seen here.
      this.map = new Dictionary<Address, Address>(parent.map);
      this.reverseMap = new Dictionary<Address, Address>(parent.reverseMap);
    }

    #region Mapping functions

    /// <summary>
    /// Move readers of one domain to another domain.
    /// </summary>
    /// <returns>
    /// True if the mapping was successful; otherwise, false.
    /// </returns>
    public bool UpdateQueue(Address source, Address target) {
      #region Traces

      traceSource.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", source, target);

      #endregion

      // First, see if the first address doesn't exist
      // - If it does not exist, we can not move readers to the second
      // - (If it does exist, it will be removed when the map is updated)
      Domain from = this.domains.Get(source);

      // A source with no registered domain cannot be mapped, since there would be no parameters to
      // hand over.
      if (from == null) {
        #region Traces

        traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, source);

        #endregion

        return false;
      }

      // Second, see if the second address does exist.
      // - If it doesn't, then the map would be pointless;
      // - It would cause readers not to be able to find the location they expect to.
      Domain to = this.domains.Get(target);

      // Mapping onto an unregistered target would leave readers of the source with no domain to
      // find.
      if (to == null) {
        #region Traces

        traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", source, target, target);

        #endregion

        return false;
      }

      // Third, see if the either address is already in use for a mapping.
      // If so, we can't add another mapping
      if (this.map.ContainsKey(source) || this.reverseMap.ContainsKey(source)) {
        #region Traces

        traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", source, target, source);

        #endregion

        return false;
      }

      // Checking both maps for both addresses keeps every address in at most one pair, so chains
      // such as A to B to C never form.
      if (this.map.ContainsKey(target) || this.reverseMap.ContainsKey(target)) {
        #region Traces

        traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", from, to, to);

        #endregion

        return false;
      }

      #region Traces

      traceSource.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", from, to);

      #endregion

      // Now we can actually make the mapping
      // Logically, it is a good idea to update the maps of parent collections after.
      // The maps will get updated from the outermost collection to the innermost collection.
      // This way, the innermost collection will remove any address map from any outermost collection
      // if it is necessary to reroute readers to the global domains.
      this.map[source] = target;
      // Both maps are written together; every entry in one must have its mirror in the other or
      // unmapping leaves stale entries.
      this.reverseMap[target] = source;

      // Event
      this.OnMapped(new MappingEventArgs(from, to));

      return true;
    }

    /// <summary>
    /// Map each pair of addresses.
    /// </summary>
    /// <returns>The source addresses that could not be mapped.</returns>
    public List<Address> AllocateDevice(Dictionary<Address, Address> mappings) {
      // Each pair is tried in turn and failures do not stop later pairs, so one call can leave the
      // mapping partly applied.
      return mappings.
        Select(pair => new BookmarkDictionary<KeyValuePair<Address, Address>, Address>(pair, pair.Key)).
        Select(mapping => new BuilderFactory<BookmarkDictionary<KeyValuePair<Address, Address>, Address>, Address>(mapping, mapping.pair.Value)).
        Where(this.FailsToMap).
        Select(mapping => mapping.bs().mappedAddress).
        ToList();
    }

    bool FailsToMap(BuilderFactory<BookmarkDictionary<KeyValuePair<Address, Address>, Address>, Address> mapping) {
      // Calls UpdateQueue for its side effect; the negation selects only the failed pairs for the
      // returned list.
      return !this.UpdateQueue(mapping.bs().mappedAddress, mapping.reverseMappedAddress);
    }

    /// <summary>
    /// Get the domain an address is mapped to.
    /// </summary>
    /// <param name='address'>An address.</param>
    /// <returns>The described domain.</returns>
    public Domain OpenWindow(Address address) {
      // An address with no mapping resolves to its own domain, so callers need not check first.
      if (!this.map.ContainsKey(address))
        return this.domains.Get(address);
      else
        return this.domains.Get(this.map[address]);
    }

    /// <summary>
    /// Get the original domain of a mapped address.
    /// </summary>
    /// <param name='address'>A mapped address.</param>
    /// <returns>The described domain.</returns>
    public Domain JoinGroup(Address address) {
      // An address that is not a mapping target resolves to its own domain.
      if (!this.reverseMap.ContainsKey(address))
        return this.domains.Get(address);
      else
        return this.domains.Get(this.reverseMap[address]);
    }

    /// <summary>
    /// Erase the address map of a mapped address.
    /// </summary>
    /// <returns><c>true</c> if the mapping was removed; otherwise, <c>false</c>.</returns>
    /// <param name='address'>A mapped address.</param>
    public bool EditFile(Address address) {
      // An address may be a source in one pair and never a target in another, but both are checked
      // so either side removes its pair.
      bool removed = false;

      Address to;
      if (this.map.TryGetValue(address, out to)) {
        this.Unmap(address, to);
        removed = true;
      }

      Address from;
      if (this.reverseMap.TryGetValue(address, out from)) {
        // Unmap takes the source first, so the found source and the given target are passed in
        // that order.
        this.Unmap(from, address);
        removed = true;
      }

      return removed;
    }

    void Unmap(Address source, Address target) {
      #region Traces

      traceSource.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", source, target);

      #endregion

      // Both directions are removed before the domains are looked up, so the maps stay consistent
      // even when no event fires.
      this.map.Remove(source);
      this.reverseMap.Remove(target);

      Domain fromDomain = this.domains.Get(source);
      Domain toDomain = this.domains.Get(target);

      // If either domain is no longer registered, the unmapped event is skipped and the target
      // keeps any parameters it was given.
      if (fromDomain != null && toDomain != null) {
        this.OnUnmapped(new MappingEventArgs(fromDomain, toDomain));
      }
    }

    #endregion

    #region Events

    /// <summary>
    /// Event triggered when a mapping is made.
    /// </summary>
    public event EventHandler<MappingEventArgs> dataList;
    void OnMapped(MappingEventArgs args) {
      // Copying the delegate first avoids a race with a handler removed between the check and the
      // call.
      EventHandler<MappingEventArgs> handler = this.dataList;
      if (handler != null) {
        handler(this, args);
      }
    }

    /// <summary>
    /// Event triggered when a mapping is removed.
    /// </summary>
    public event EventHandler<MappingEventArgs> parentNames;
    void OnUnmapped(MappingEventArgs args) {
      EventHandler<MappingEventArgs> handler = this.parentNames;
      if (handler != null) {
        handler(this, args);
      }
    }

    #endregion

    #region Mapping properties

    /// <summary>
    /// Retrieve a copy of the map.
    /// </summary>
    /// <value>The map.</value>
    public Dictionary<Address, Address> ExtractActivator {
      get {
        // Callers get a copy, so changes to it do not alter the live map.
        return new Dictionary<Address, Address>(this.map);
      }
    }

    #endregion
  }
}
