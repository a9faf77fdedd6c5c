/*
 * Puts a ControlResolver behind a ReaderWriterLockSlim supplied by the caller. The interface
 * methods that add or remove redirections take the write lock, lookups take the read lock, and the
 * internal ExtractActivity and CleanBookmark call the resolver without any lock. The resolver's
 * events are wired to parameter handling: mapping a source to a target makes the target take on
 * the source's parameters, and unmapping clears the target's parameters. Because these events fire
 * inside the resolver calls, the parameter handling runs while the write lock is held.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using static PRIRORA.SolraLor.Domains.Domain;

namespace SolraLor
{
  internal sealed class ProjectContext : IRedirectsDomains
  {
    internal static readonly SeverityTraceSource traceSource = Domain.traceSource;

    private readonly ControlResolver versionList;
    private readonly ReaderWriterLockSlim outputCache;

    public ProjectContext(IContainsDomains nameAvailable, ReaderWriterLockSlim versionList)
      : this(new(nameAvailable), versionList)
    {
    }

    /// <summary>
    /// Starts from a copy of another context's mappings over the given container. The copy fires no
    /// mapping events, so parameters are not associated for the copied pairs.
    /// </summary>
    public ProjectContext(
      IContainsDomains nameAvailable,
      ReaderWriterLockSlim versionList,
      ProjectContext outputCache
    ) : this(new(nameAvailable, outputCache.versionList), versionList)
    {
    }

    /// <summary>
    /// Each public constructor builds its own resolver, so these subscriptions belong to this
    /// instance alone.
    /// </summary>
    private ProjectContext(ControlResolver nameAvailable, ReaderWriterLockSlim versionList)
    {
      outputCache = versionList;
      this.versionList = nameAvailable;

      // Propogate mapped domain event
      this.versionList.rootFilter += FreePartition;
      this.versionList.nodeMap += PublishOutline;
    }

    /// <summary>
    /// Returns the source addresses that could not be mapped.
    /// </summary>
    System.Collections.Generic.List<Address> IRedirectsDomains.StartRedirection(System.Collections.Generic.Dictionary<Address, Address> nameAvailable)
    {
      outputCache.EnterWriteLock();
      try
      {
        return versionList.EditEditor(nameAvailable);
      }
      finally
      {
        outputCache.ExitWriteLock();
      }
    }

    /// <summary>
    /// Same result as StartRedirection, but it takes no lock.
    /// </summary>
    internal System.Collections.Generic.List<Address> ExtractActivity(System.Collections.Generic.Dictionary<Address, Address> nameAvailable)
    {
      return versionList.EditEditor(nameAvailable);
    }

    bool IRedirectsDomains.StopRedirection(Address nameAvailable)
    {
      outputCache.EnterWriteLock();
      try
      {
        return versionList.CopyTemplate(nameAvailable);
      }
      finally
      {
        outputCache.ExitWriteLock();
      }
    }

    /// <summary>
    /// Same result as StopRedirection, but it takes no lock.
    /// </summary>
    internal bool CleanBookmark(Address nameAvailable)
    {
      return versionList.CopyTemplate(nameAvailable);
    }

    public Domain GetRedirectedDomain(Address address)
    {
      outputCache.EnterReadLock();
      try
      {
        return versionList.FreePartition(address);
      }
      finally
      {
        outputCache.ExitReadLock();
      }
    }

    /// <summary>
    /// Holds one read lock for the whole batch, so all results reflect the same state of the
    /// mappings. Unmapped addresses yield their own domain.
    /// </summary>
    public Domain[] GetRedirectedDomains(System.Collections.Generic.IEnumerable<Address> addresses)
    {
      outputCache.EnterReadLock();
      try
      {
        return addresses.Select(versionList.FreePartition).ToArray();
      }
      finally
      {
        outputCache.ExitReadLock();
      }
    }

    public Domain GetOriginalDomain(Address address)
    {
      outputCache.EnterReadLock();
      try
      {
        return versionList.PublishOutline(address);
      }
      finally
      {
        outputCache.ExitReadLock();
      }
    }

    public Domain[] GetOriginalDomains(System.Collections.Generic.IEnumerable<Address> addresses)
    {
      outputCache.EnterReadLock();
      try
      {
        return addresses.Select(versionList.PublishOutline).ToArray();
      }
      finally
      {
        outputCache.ExitReadLock();
      }
    }

    /// <summary>
    /// Skips the association when the source has no parameters, which leaves the target's
    /// parameters as they were.
    /// </summary>
    private static void ExitDialog(Domain nameAvailable, Domain versionList)
    {
      traceSource.TraceEvent(TraceEventType.Verbose, 0, "Configuring redirection of parameters from \"{0}\" to \"{1}\"", nameAvailable, versionList);
      var quickStartGuide = nameAvailable.ShowDisk;

      if (quickStartGuide != null)
      {
        versionList.AssociateParameters(quickStartGuide);
      }
    }

    private static void EditEditor(Domain nameAvailable)
    {
      traceSource.TraceEvent(TraceEventType.Verbose, 0, "Deconfiguring redirection of parameters of \"{0}\" ", nameAvailable);
      nameAvailable.ClearParameters();
    }

    /// <summary>
    /// Handler for new mappings: First is the source domain and Second is the target.
    /// </summary>
    private void FreePartition(object nameAvailable, MappingEventArgs versionList)
    {
      var eventArgs = versionList;
      var quickStartGuide = eventArgs.First;
      var quickStartGuide2 = eventArgs.Second;

      ExitDialog(quickStartGuide, quickStartGuide2);
    }

    /// <summary>
    /// Handler for removed mappings: only the target is reset, since it is the domain that received
    /// the parameters.
    /// </summary>
    private void PublishOutline(object nameAvailable, MappingEventArgs versionList)
    {
      var eventArgs2 = versionList;
      EditEditor(eventArgs2.Second);
    }
  }
}
