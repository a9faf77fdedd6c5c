/*
 * Keeps a registry of sub-host domains under one parent host, and a two-way address mapping
 * between registered domains. One service builds sub-host addresses from host IDs and registers
 * new sub-hosts on request. Another rewrites an address through a host-ID dictionary before
 * looking up its domain. A lock-guarded facade wraps a pair of forward and reverse dictionaries
 * and re-raises their map and unmap events to its own subscribers. Two abstract bases supply fixed
 * placeholder answers for domain lookups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using System.ComponentModel.Composition;

namespace SolraLor
{
  /// <summary>
  /// Shared creation policy makes the composition container hand every importer the same instance.
  /// </summary>
  [PartCreationPolicy(CreationPolicy.Shared)]
  [Export]
  internal sealed class DockingPaneOptionsActivityService : ConditionDictionaryActivityService
  {
    /// <summary>
    /// The injected provider supplies the parent domain and host, so every address built here
    /// carries that parent's host ID.
    /// </summary>
    private readonly QueueProviderActivityService keyCombiner;

    [ImportingConstructor]
    private DockingPaneOptionsActivityService([Import] QueueProviderActivityService subHostProvider)
    {
      keyCombiner = subHostProvider;
    }

    public SubHost[] QuoteView
    {
      // Builds a new array on each read; Cast throws if any sub-domain of the parent is not a
      // SubHost.
      get { return DomainsManager.GetSubDomains(keyCombiner.EnablePciture).Cast<SubHost>().ToArray(); }
    }

    public Address ExitTreeNode(HostID hostId)
    {
      // The parent's host ID becomes the host part and hostId's value becomes the sub-host part,
      // so equal host IDs always yield equal addresses.
      return new Address(keyCombiner.EnablePciture.HostID, hostId.Value);
    }

    /// <summary>
    /// Returns the SubHost already registered at the derived address. If there is none, returns
    /// null, or creates and registers one when autoCreate is set.
    /// </summary>
    public SubHost UnregisterReference(HostID hostId, bool autoCreate = false)
    {
      var addr = ExitTreeNode(hostId);
      var result = DomainsManager.GetDomain(addr) as SubHost;
      if (result != null)
      {
        return result;
      }

      if (!autoCreate)
      {
        return null;
      }

      return UpdateEmulator(hostId);
    }

    private SubHost UpdateEmulator(HostID hostId)
    {
      // Only the sub-host component of the derived address is needed to construct the new domain.
      var subHostId = ExitTreeNode(hostId).SubHost;
      var name      = hostId.ToString();

      var substitute = new SubHost(keyCombiner.LogicalsHost, subHostId, name);
      // A refused registration throws instead of returning null, so with autoCreate the caller
      // gets either a registered SubHost or an exception.
      if (!DomainsManager.RegisterDomain(substitute))
      {
        throw new InvalidOperationException();
      }

      return substitute;
    }
  }

  /// <summary>
  /// Resolves domains by first passing the requested address's host ID through a host-ID
  /// dictionary.
  /// </summary>
  internal sealed class ControlSettingsActivityService : DisposableObject
  {
    private Dictionary<HostID, HostID> localMap;
    private DomainsManager vendorMap;

    public ControlSettingsActivityService(Dictionary<HostID, HostID> localMap, DomainsManager vendorMap)
    {
      this.localMap  = localMap;
      this.vendorMap = vendorMap;
    }

    private static Address RemoveTreeNodeAndClonePane(Address templateSet, HostID replacementId)
    {
      var replacementAddr = new Address(replacementId);
      // The address built from replacementId alone is superimposed on the requested address, so
      // the lookup targets the mapped host.
      return replacementAddr.SuperimposeOn(templateSet);
    }

    /// <summary>
    /// There are three outcomes. With map {A→A, B→C}, a request for host D returns null and
    /// isPlaceholder false. A request for A looks up the unchanged address and sets isPlaceholder
    /// true. A request for B looks up the address rewritten to host C.
    /// </summary>
    public Domain EditNetworkAndClonePane(Address address, out bool isPlaceholder)
    {
      isPlaceholder = false;
      HostID regularId;
      if (!localMap.TryGetValue(address.HostID, out regularId))
      {
        return null;
      }

      if (regularId == address.HostID)
      {
        isPlaceholder = true;
        return vendorMap.GetDomain(address);
      }

      return vendorMap.GetDomain(RemoveTreeNodeAndClonePane(address, regularId));
    }

    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          // The dictionary was stored by reference in the constructor, so clearing it here also
          // empties it for whoever passed it in.
          localMap.Clear();
          vendorMap = null;
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }
  }

  /// <summary>
  /// Serialises access to a mapping table: Register and Deregister take the write lock and Lookup
  /// takes the read lock.
  /// </summary>
  internal sealed class AssemblyTokenActivityService : IRegistersAffinities
  {
    private readonly MenuItemTokenActivityService       mappings;
    /// <summary>
    /// The lock comes from the caller, so it can be shared with other objects that must not run
    /// concurrently with mapping changes.
    /// </summary>
    private readonly ReaderWriterLockSlim               syncRoot;
    private EventHandler<MappingEventArgs> registeredAffinity;
    private EventHandler<MappingEventArgs> deregisteredAffinity;

    public AssemblyTokenActivityService(MenuItemSettingsActivityService domain, ReaderWriterLockSlim syncRoot)
      : this(new MenuItemTokenActivityService(domain), syncRoot)
    {
    }

    /// <summary>
    /// Starts from copies of the old mapper's forward and reverse tables but resolves domains
    /// through the new domain source.
    /// </summary>
    public AssemblyTokenActivityService(MenuItemSettingsActivityService domain, ReaderWriterLockSlim syncRoot, AssemblyTokenActivityService oldMapper)
      : this(new MenuItemTokenActivityService(domain, oldMapper.mappings), syncRoot)
    {
    }

    private AssemblyTokenActivityService(MenuItemTokenActivityService mappings, ReaderWriterLockSlim syncRoot)
    {
      this.syncRoot  = syncRoot;
      this.mappings  = mappings;

      // The inner table's map and unmap events are re-raised as RegisteredAffinity and
      // DeregisteredAffinity, with this object as the sender.
      this.mappings.managerList += EnablePciture;
      this.mappings.dataInitialized += FormatXmlFile;
    }

    bool IRegistersAffinities.Register(Address remoteDomain, Address localDomain)
    {
      syncRoot.EnterWriteLock();
      try
      {
        return QuoteOptions(remoteDomain, localDomain);
      }
      finally
      {
        syncRoot.ExitWriteLock();
      }
    }

    /// <summary>
    /// Takes no lock itself; internal callers must already hold the write lock.
    /// </summary>
    internal bool QuoteOptions(Address remoteDomain, Address localDomain)
    {
      return mappings.DeployDockingPane(remoteDomain, localDomain);
    }

    bool IRegistersAffinities.Deregister(Address localAddress)
    {
      syncRoot.EnterWriteLock();
      try
      {
        return DeployDockingPane(localAddress);
      }
      finally
      {
        syncRoot.ExitWriteLock();
      }
    }

    /// <summary>
    /// Takes no lock itself; internal callers must already hold the write lock.
    /// </summary>
    internal bool DeployDockingPane(Address localAddress)
    {
      return mappings.FormatXmlFile(localAddress);
    }

    /// <summary>
    /// Tries the forward direction, then the reverse one. The inner lookups fall back to the domain
    /// at the address itself, so a result whose Address equals the input means there is no mapping,
    /// and null is returned.
    /// </summary>
    public Domain Lookup(Address address)
    {
      syncRoot.EnterReadLock();
      try
      {
        Domain result;

        result = mappings.InsertPciture(address);
        if (result != null && result.Address != address)
        {
          return result;
        }

        result = mappings.EnablePciture(address);
        if (result != null && result.Address != address)
        {
          return result;
        }

        return null;
      }
      finally
      {
        syncRoot.ExitReadLock();
      }
    }

    public event EventHandler<MappingEventArgs> RegisteredAffinity
    {
      add { registeredAffinity += value; }
      remove { registeredAffinity -= value; }
    }

    private void IncreaseWindow(MappingEventArgs e)
    {
      // Copying the delegate to a local first means a handler removed between the null check and
      // the call cannot cause a null invocation.
      var deleg = registeredAffinity;
      if (deleg != null)
      {
        deleg(this, e);
      }
    }

    public event EventHandler<MappingEventArgs> DeregisteredAffinity
    {
      add { deregisteredAffinity += value; }
      remove { deregisteredAffinity -= value; }
    }

    private void InsertPciture(MappingEventArgs e)
    {
      var deleg = deregisteredAffinity;
      if (deleg != null)
      {
        deleg(this, e);
      }
    }

    private void EnablePciture(object sender, MappingEventArgs e)
    {
      IncreaseWindow(e);
    }

    private void FormatXmlFile(object sender, MappingEventArgs e)
    {
      InsertPciture(e);
    }
  }

  /// <summary>
  /// Placeholder base: Resolve always answers FullyMasked and Lookup always answers Blank, whatever
  /// the input.
  /// </summary>
  internal abstract class ReferenceStreamActivityService : IGetsDomains
  {
    public abstract Domain Get(Address address);

    protected ReferenceStreamActivityService()
    {
    }

    #region IGetsDomains Members

    public Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle)
    {
      return Address.FullyMasked;
    }

    public DomainName Lookup(Address address, List<string> fields)
    {
      return DomainName.Blank;
    }

    #endregion
  }

  internal abstract class XmlFileEditorActivityService : IHasSubDomains, IGetsDomains
  {
    public abstract IODevice.Arrangement ArrangementOfSubDomains { get; }

    public IEnumerable<Domain> SubDomains
    {
      get
      {
        // yield break makes SubDomains an empty sequence for every subclass.
        yield break;
      }
    }

    public abstract Domain Get(Address address);

    protected XmlFileEditorActivityService()
    {
    }

    public abstract Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.Default);

    public abstract DomainName Lookup(Address address, List<string> fields);
  }

  /// <summary>
  /// Keeps a bidirectional map in which forward[a] == b exactly when reverse[b] == a.
  /// DeployDockingPane rejects any address already present as a key on either side, so each address
  /// takes part in at most one pair.
  /// </summary>
  internal sealed class MenuItemTokenActivityService
  {
    //Address: the value to which the map maps the address
    private readonly Dictionary<Address, Address> forward;
    //Address: the address the other Address was mapped from
    private readonly Dictionary<Address, Address> reverse;

    private readonly MenuItemSettingsActivityService managers;
    internal static readonly SeverityTraceSource trace = Domain.previousUserData;
    public event EventHandler<MappingEventArgs> managerList;
    public event EventHandler<MappingEventArgs> dataInitialized;

    public MenuItemTokenActivityService(MenuItemSettingsActivityService managers)
    {
      this.managers = managers;
      forward       = new Dictionary<Address, Address>();
      reverse       = new Dictionary<Address, Address>();
    }

    public MenuItemTokenActivityService(MenuItemTokenActivityService oldMap)
    {
      managers = oldMap.managers;
      // New dictionaries are built from the old ones, so later changes on either table do not
      // affect the other.
      forward  = new Dictionary<Address, Address>(oldMap.forward);
      reverse  = new Dictionary<Address, Address>(oldMap.reverse);
    }

    public MenuItemTokenActivityService(MenuItemSettingsActivityService managers, MenuItemTokenActivityService oldMap)
    {
      this.managers = managers;
      forward       = new Dictionary<Address, Address>(oldMap.forward);
      reverse       = new Dictionary<Address, Address>(oldMap.reverse);
    }

    public Dictionary<Address, Address> QuoteOptions
    {
      // Returns a copy, so callers cannot break the forward and reverse pairing by editing it.
      get { return new Dictionary<Address, Address>(forward); }
    }

    /// <summary>
    /// Checks run in a fixed order: both domains must be registered, and neither address may
    /// already be mapped on either side. The first failure is traced and returns false with nothing
    /// changed.
    /// </summary>
    public bool DeployDockingPane(Address mappedAddress, Address reverseMappedAddress)
    {
      trace.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", mappedAddress, reverseMappedAddress);

      var lhsDomain = managers.Get(mappedAddress);
      if (lhsDomain == null)
      {
        trace.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", mappedAddress, reverseMappedAddress, mappedAddress);
        return false;
      }

      var rhsDomain = managers.Get(reverseMappedAddress);
      if (rhsDomain == null)
      {
        trace.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", mappedAddress, reverseMappedAddress, reverseMappedAddress);
        return false;
      }

      if (forward.ContainsKey(mappedAddress) || reverse.ContainsKey(mappedAddress))
      {
        trace.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", mappedAddress, reverseMappedAddress, mappedAddress);
        return false;
      }

      if (forward.ContainsKey(reverseMappedAddress) || reverse.ContainsKey(reverseMappedAddress))
      {
        trace.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", lhsDomain, rhsDomain, rhsDomain);
        return false;
      }

      trace.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", lhsDomain, rhsDomain);
      // Both dictionaries are written together so the pairing rule holds before any handler runs.
      forward[mappedAddress]        = reverseMappedAddress;
      reverse[reverseMappedAddress] = mappedAddress;

      CloneWindow(new MappingEventArgs(lhsDomain, rhsDomain));

      return true;
    }

    private void CloneWindow(MappingEventArgs e)
    {
      var deleg = managerList;
      if (deleg != null)
      {
        deleg(this, e);
      }
    }

    private void FreeMenu(MappingEventArgs e)
    {
      var deleg = dataInitialized;
      if (deleg != null)
      {
        deleg(this, e);
      }
    }

    /// <summary>
    /// Applies each pair and returns the keys whose mapping was refused. Pairs are tried in
    /// dictionary enumeration order, so a pair accepted earlier can cause a later overlapping pair
    /// to fail. ToList forces every attempt to run immediately.
    /// </summary>
    public List<Address> IncreaseWindow(Dictionary<Address, Address> mappings)
    {
      return mappings.Select(pair => new
                                     {
                                       mappedAddress        = pair.Key,
                                       reverseMappedAddress = pair.Value
                                     })
                     .Where(obj => !DeployDockingPane(obj.mappedAddress, obj.reverseMappedAddress))
                     .Select(obj => obj.mappedAddress)
                     .ToList();
    }

    /// <summary>
    /// An unmapped address resolves to its own domain, not to null.
    /// </summary>
    public Domain InsertPciture(Address mappedAddress)
    {
      return forward.ContainsKey(mappedAddress) ? managers.Get(forward[mappedAddress]) : managers.Get(mappedAddress);
    }

    public Domain EnablePciture(Address reverseMappedAddress)
    {
      return reverse.ContainsKey(reverseMappedAddress) ? managers.Get(reverse[reverseMappedAddress]) : managers.Get(reverseMappedAddress);
    }

    /// <summary>
    /// Given the pairing rule, an address is a key in at most one dictionary, so at most one branch
    /// removes a pair. The result is false when the address was not mapped.
    /// </summary>
    public bool FormatXmlFile(Address address)
    {
      var result = false;

      Address oldReverseAddress;
      if (forward.TryGetValue(address, out oldReverseAddress))
      {
        BuildBitmap(address, oldReverseAddress);
        result = true;
      }

      Address oldMappedAddress;
      if (reverse.TryGetValue(address, out oldMappedAddress))
      {
        BuildBitmap(oldMappedAddress, address);
        result = true;
      }

      return result;
    }

    private void BuildBitmap(Address lhs, Address rhs)
    {
      trace.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", lhs, rhs);

      // Both halves of the pair are removed, keeping forward and reverse consistent.
      forward.Remove(lhs);
      reverse.Remove(rhs);

      var lhsDomain = managers.Get(lhs);
      var rhsDomain = managers.Get(rhs);

      // The unmap event fires only when both addresses still resolve to registered domains; the
      // pair is removed either way.
      if (lhsDomain != null && rhsDomain != null)
      {
        FreeMenu(new MappingEventArgs(lhsDomain, rhsDomain));
      }
    }
  }
}
