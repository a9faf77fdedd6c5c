/*
 * Keeps a one-to-one pairing of addresses in two dictionaries: versionList maps each source to its
 * target, and outputCache holds the reverse. Both addresses are checked against the domains held
 * by uriCache. ExitDialog and EditEditor add pairs, CopyTemplate removes them through
 * EnableAspect, and FreePartition and PublishOutline look up in either direction, falling back to
 * the address itself. Adding a pair raises rootFilter and removing one raises nodeMap, so
 * subscribers learn of each change made through these methods. There is no locking here;
 * ProjectContext wraps an instance behind a lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using static PRIRORA.SolraLor.Domains.Domain;

namespace SolraLor
{
  // Stores and handles mapping between a local domain (with local destination address) and domains possibly remote
  // bi-directional hash of mapping addresses
  // Whenever mapping of host1 to host2 is ready, then fire the events.

  internal sealed class ControlResolver
  {
    internal static readonly SeverityTraceSource traceSource = Domain.traceSource;

    /// <summary>
    /// Forward map from source address to target. Each key's value is also a key in outputCache
    /// that points back; ReplaceDisk asserts this in DEBUG builds.
    /// </summary>
    private readonly Dictionary<Address, Address> versionList;
    /// <summary>
    /// Reverse map from target address back to its source, kept in step with versionList.
    /// </summary>
    private readonly Dictionary<Address, Address> outputCache;
    private readonly IContainsDomains uriCache;

    public ControlResolver(IContainsDomains nameAvailable)
    {
      uriCache = nameAvailable;
      versionList = new();
      outputCache = new();
    }

    /// <summary>
    /// Copies both maps, so the new instance can change without affecting the old one, but shares
    /// the same domain container. Event subscribers are not carried over.
    /// </summary>
    public ControlResolver(ControlResolver nameAvailable)
    {
      uriCache = nameAvailable.uriCache;
      versionList = new(nameAvailable.versionList);
      outputCache = new(nameAvailable.outputCache);
    }

    /// <summary>
    /// Like the copy constructor, but resolves domains through a different container. Copied pairs
    /// are not checked against that container, and no events fire for them.
    /// </summary>
    public ControlResolver(IContainsDomains nameAvailable, ControlResolver versionList)
    {
      uriCache = nameAvailable;
      this.versionList = new(versionList.versionList);
      outputCache = new(versionList.outputCache);
    }

    /// <summary>
    /// Returns a fresh copy of the forward map, so callers cannot change the internal state through
    /// it.
    /// </summary>
    public Dictionary<Address, Address> CleanBookmark => new(versionList);

    /// <summary>
    /// Both addresses must resolve to registered domains, and neither may already be a key in
    /// either map, so an address takes part in at most one pair in either role. For example, after
    /// A is mapped to B, mapping B to C fails because B is already a target, and mapping C to A
    /// fails because A is already a source. Both maps are updated before rootFilter fires, so
    /// handlers already see the new pair.
    /// </summary>
    public bool ExitDialog(
      Address nameAvailable,
      Address versionList
    )
    {
      traceSource.TraceEvent(TraceEventType.Verbose, 0, "Attempting to map \"{0}\" to \"{1}\"", nameAvailable, versionList);

      var quickStartGuide = uriCache.Get(nameAvailable);
      if (quickStartGuide == null)
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", nameAvailable, versionList, nameAvailable);
        return false;
      }

      var quickStartGuide2 = uriCache.Get(versionList);
      if (quickStartGuide2 == null)
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is not registered", nameAvailable, versionList, versionList);
        return false;
      }

      if (this.versionList.ContainsKey(nameAvailable) || outputCache.ContainsKey(nameAvailable))
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", nameAvailable, versionList, nameAvailable);
        return false;
      }

      if (this.versionList.ContainsKey(versionList) || outputCache.ContainsKey(versionList))
      {
        traceSource.TraceEvent(TraceEventType.Error, 0, "Can not map \"{0}\" to \"{1}\" because \"{2}\" is already mapped", quickStartGuide, quickStartGuide2, quickStartGuide2);
        return false;
      }

      traceSource.TraceEvent(TraceEventType.Verbose, 0, "Accepting map of \"{0}\" to \"{1}\"", quickStartGuide, quickStartGuide2);

      this.versionList[nameAvailable] = versionList;
      outputCache[versionList] = nameAvailable;

      ReplaceGroup(new MappingEventArgs(quickStartGuide, quickStartGuide2));

      return true;
    }

    /// <summary>
    /// Tries each pair in turn and returns the sources that were rejected; an empty list means
    /// every pair was accepted. The where clause calls ExitDialog for its side effect, and ToList
    /// makes it run exactly once per pair. Accepted pairs stay even when others fail, and later
    /// pairs are checked against pairs accepted earlier in the same batch.
    /// </summary>
    public List<Address> EditEditor(Dictionary<Address, Address> nameAvailable)
    {
      return
        (
          from pair in nameAvailable
          let mappedAddress = pair.Key
          let reverseMappedAddress = pair.Value
          where !ExitDialog(mappedAddress, reverseMappedAddress)
          select mappedAddress
        ).ToList();
    }

    /// <summary>
    /// Forward lookup: returns the mapped target's domain, or the address's own domain when it is
    /// unmapped. The result is null when the container does not hold the domain.
    /// </summary>
    public Domain FreePartition(Address nameAvailable)
    {
      return versionList.ContainsKey(nameAvailable) ? uriCache.Get(versionList[nameAvailable]) : uriCache.Get(nameAvailable);
    }

    /// <summary>
    /// Reverse lookup: returns the source's domain when the address is a mapped target, and
    /// otherwise the address's own domain.
    /// </summary>
    public Domain PublishOutline(Address nameAvailable)
    {
      return outputCache.ContainsKey(nameAvailable) ? uriCache.Get(outputCache[nameAvailable]) : uriCache.Get(nameAvailable);
    }

    /// <summary>
    /// Removes the pair the address belongs to, whether it is the source or the target. Returns
    /// false when the address is in neither map.
    /// </summary>
    public bool CopyTemplate(Address nameAvailable)
    {
      var result = false;

      if (versionList.TryGetValue(nameAvailable, out var reverseMappedAddress1))
      {
        EnableAspect(nameAvailable, reverseMappedAddress1);
        result = true;
      }
      if (outputCache.TryGetValue(nameAvailable, out var mappedAddress))
      {
        EnableAspect(mappedAddress, nameAvailable);
        result = true;
      }

      return result;
    }

    internal Dictionary<Address, Address> QuoteLine()
    {
      return versionList.ToDictionary(x => x.Key, x => x.Value);
    }

    /// <summary>
    /// Removes both directions before raising nodeMap. The event is raised only when both domains
    /// still resolve, so a pair whose domain has left the container is dropped without notice.
    /// </summary>
    private void EnableAspect(Address nameAvailable, Address versionList)
    {
      traceSource.TraceEvent(TraceEventType.Information, 0, "Unmapping \"{0}\" from \"{1}\"", nameAvailable, versionList);
      this.versionList.Remove(nameAvailable);
      outputCache.Remove(versionList);

      var quickStartGuide = uriCache.Get(nameAvailable);
      var quickStartGuide2 = uriCache.Get(versionList);

      if (quickStartGuide != null && quickStartGuide2 != null)
      {
        SplitReference(new(quickStartGuide, quickStartGuide2));
      }
    }

    public event EventHandler<MappingEventArgs> rootFilter;
    private void ReplaceGroup(MappingEventArgs nameAvailable)
    {
      // Copying the delegate to a local first means a subscriber that unsubscribes between the
      // null check and the call cannot cause a NullReferenceException.
      var eventHandler = rootFilter;
      eventHandler?.Invoke(this, nameAvailable);
    }

    public event EventHandler<MappingEventArgs> nodeMap;
    private void SplitReference(MappingEventArgs nameAvailable)
    {
      var eventHandler = nodeMap;
      eventHandler?.Invoke(this, nameAvailable);
    }

    /// <summary>
    /// Compiled away unless DEBUG is defined. It checks that every forward entry has a matching
    /// reverse entry.
    /// </summary>
    [Conditional("DEBUG")]
    private void ReplaceDisk()
    {
      foreach (KeyValuePair<Address, Address> entry in versionList)
      {
        Debug.Assert(
          outputCache[entry.Value] == entry.Key,
          "ControlResolver internal consistency test"
        );
      }
    }
  }
}
