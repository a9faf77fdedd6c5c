/*
 * Wraps a PartitionCollection behind the IRedirectsDomains interface. The interface methods hold
 * the shared ReaderWriterLockSlim while they run: a write lock for adding or removing mappings and
 * a read lock for lookups. PublishXmlFile and ExtractActivator call the collection directly
 * without taking the lock. The constructor subscribes to the collection's mapping events. As a
 * result, each successful mapping copies the source domain's parameters onto the target, and each
 * removal clears the target's parameters.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.Severity;

namespace PRIRORA.SolraLor {
  /// <summary>
  /// Redirects domains using a PartitionCollection guarded by a reader/writer lock.
  /// </summary>
  internal sealed class ProjectHelper : IRedirectsDomains {
    internal static readonly SeverityTraceSource traceSource = Domain.pathCount;
    readonly PartitionCollection collection;
    readonly ReaderWriterLockSlim lockSlim;
    public ProjectHelper(MenuItemAttribute domains, ReaderWriterLockSlim lockSlim)
      : this(new PartitionCollection(domains), lockSlim) {

    }

    /// <summary>
    /// The child collection starts from copies of the parent's maps. Changes made to the parent
    /// afterwards are not seen by the child.
    /// </summary>
    public ProjectHelper(MenuItemAttribute domains, ReaderWriterLockSlim lockSlim, ProjectHelper parent)
      : this(new PartitionCollection(domains, parent.collection), lockSlim) {

    }

    ProjectHelper(PartitionCollection collection, ReaderWriterLockSlim lockSlim) {
      this.lockSlim = lockSlim;
      this.collection = collection;

      // The collection raises these events synchronously inside its map and unmap calls. When they
      // come from StartRedirection or StopRedirection, the handlers run while the write lock is
      // held.
      this.collection.dataList += this.OnMapped;
      this.collection.parentNames += this.OnUnmapped;
    }

    /// <summary>
    /// Each pair is tried on its own, so some pairs can be mapped while others fail. The returned
    /// list holds the source addresses that were rejected.
    /// </summary>
    List<Address> IRedirectsDomains.StartRedirection(Dictionary<Address, Address> mappings) {
      this.lockSlim.EnterWriteLock();
      try {
        return this.collection.AllocateDevice(mappings);
      } finally {
        this.lockSlim.ExitWriteLock();
      }
    }

    /// <summary>
    /// This does the same mapping as StartRedirection but without the lock.
    /// </summary>
    internal List<Address> PublishXmlFile(Dictionary<Address, Address> mappings) {
      return this.collection.AllocateDevice(mappings);
    }

    bool IRedirectsDomains.StopRedirection(Address address) {
      this.lockSlim.EnterWriteLock();
      try {
        return this.collection.EditFile(address);
      } finally {
        this.lockSlim.ExitWriteLock();
      }
    }

    /// <summary>
    /// This removes any mapping in which the address is the source or the target, without the lock.
    /// </summary>
    internal bool ExtractActivator(Address address) {
      return this.collection.EditFile(address);
    }

    /// <summary>
    /// An address with no mapping resolves to its own domain, which may be null if it is not
    /// registered.
    /// </summary>
    public Domain GetRedirectedDomain(Address address) {
      this.lockSlim.EnterReadLock();
      try {
        return this.collection.OpenWindow(address);
      } finally {
        this.lockSlim.ExitReadLock();
      }
    }

    /// <summary>
    /// The results follow the input order. The whole sequence is enumerated inside the read lock.
    /// </summary>
    public Domain[] GetRedirectedDomains(IEnumerable<Address> addresses) {
      this.lockSlim.EnterReadLock();
      try {
        return addresses.Select(this.collection.OpenWindow).ToArray();
      } finally {
        this.lockSlim.ExitReadLock();
      }
    }

    /// <summary>
    /// This is the reverse lookup: a mapped target returns the domain it was mapped from.
    /// </summary>
    public Domain GetOriginalDomain(Address address) {
      this.lockSlim.EnterReadLock();
      try {
        return this.collection.JoinGroup(address);
      } finally {
        this.lockSlim.ExitReadLock();
      }
    }

    public Domain[] GetOriginalDomains(IEnumerable<Address> addresses) {
      this.lockSlim.EnterReadLock();
      try {
        return addresses.Select(this.collection.JoinGroup).ToArray();
      } finally {
        this.lockSlim.ExitReadLock();
      }
    }

    static void RedirectParameters(Domain source, Domain target) {
      #region Traces

      traceSource.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", source, target);

      #endregion

      Parameter[] parameters = source.FormatGroup;
      // A null parameter array leaves the target unchanged.
      if (parameters != null) {
        target.AssociateParameters(parameters);
      }
    }

    static void ClearRedirectedParameters(Domain domain) {
      #region Traces

      traceSource.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", domain);

      #endregion

      domain.ClearParameters();
    }

    void OnMapped(object sender, MappingEventArgs args) {
      Domain from = args.First;
      Domain to = args.Second;

      RedirectParameters(from, to);
    }

    void OnUnmapped(object sender, MappingEventArgs args) {
      // Second is the mapping's target, which is the domain that received parameters in
      // RedirectParameters.
      Domain from = args.Second;

      ClearRedirectedParameters(from);
    }
  }
}
