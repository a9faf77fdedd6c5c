/*
 * Lazily enumerates, depth-first, every loop-free route of connections from the start host to the
 * target host. Each hop uses either an active net-table link carrying the requested signals or a
 * transmit link between compatible dynamic ports on different hosts. A stack holds the route being
 * built and a list holds the hosts already on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
  sealed class StoreSettings : DisposableObject
  {
    public StoreSettings(NetTable currentKeywords, DynamicPortsRegistry activeUserData, HostID categoryInstance, HostID currentSyncObject, 
      Signals filterHeader)
    {
      lockCache = currentKeywords;
      keywordsID = activeUserData;
      cancelCollection = categoryInstance;
      lastLock = currentSyncObject;
      firstMessage = filterHeader;
    }


    /// <summary>
    /// Caps the connections per route: with 3, a route stops growing after its third connection;
    /// with the default 0, only direct connections are found.
    /// </summary>
    public ushort MaxHops
    {
      get { return rootPath; }
      set { rootPath = value; }
    }


    /// <summary>
    /// Starts the search from the start host with an empty route.
    /// </summary>
    public IEnumerable<ConnectionID[]> BuildPath => AddMemory(cancelCollection, new Stack<ConnectionID>());


    IEnumerable<ConnectionID[]> AddMemory(HostID currentKeywords, Stack<ConnectionID> activeUserData)
    {
      namesInitialized.Add(currentKeywords);
      try
      {
      foreach (var cid in Enumerables.Flatten(AddServer(currentKeywords), SearchVector(currentKeywords)))
      {
        activeUserData.Push(cid);
        var nexthop = cid.To.HostID;
        if (nexthop == lastLock)
        {
          // A stack enumerates newest first, so reversing gives start-to-target order; the array
          // copy keeps the yielded route intact after later pops.
          var reverse = activeUserData.Reverse();
          yield return reverse.ToArray();
        }
        else if (activeUserData.Count < MaxHops)
        {
          foreach (var path in AddMemory(nexthop, activeUserData))
            yield return path;
        }
        // Backtrack so the next candidate extends the same prefix.
        activeUserData.Pop();
      }
      }
      finally
      {
        // Runs when this level ends or the caller stops early, freeing the host for other
        // branches.
        namesInitialized.Remove(currentKeywords);
      }
    }


    IEnumerable<ConnectionID> SearchVector(HostID currentKeywords)
    {
      return keywordsID.GetDynamicPorts(currentKeywords, firstMessage)
                         .SelectMany(t => keywordsID.GetAllCompatiblePorts(t)
                                                      .Where(node => node.HostID != currentKeywords && !namesInitialized.Contains(node.HostID))
                                                      .Select(node => new ConnectionID(t, node, SignalFlows.Tx)));
    }


    IEnumerable<ConnectionID> AddServer(HostID currentKeywords)
    {
      // Outgoing active links from this host whose destination is not already on the route.
      return lockCache.Connections.Where(L => L.FromTerminal.HostID == currentKeywords  &&
                                                !namesInitialized.Contains(L.ToTerminal.HostID) &&
                                                L.CarriesSignalTypes(firstMessage) && 
                                                L.Redundancy.Equals(Redundancy.RedundancyRank.Active))
                                    .Select(L => L.NetID);
    }


    protected override void Dispose(bool canDisposeManagedResources)
    {
      try
      {
        if (canDisposeManagedResources)
        {
          keywordsID = null;
          lockCache = null;
        }
      }
      finally
      {
        base.Dispose(canDisposeManagedResources);
      }
    }


    NetTable lockCache;
    DynamicPortsRegistry keywordsID;
    readonly HostID cancelCollection;
    readonly HostID lastLock;
    readonly Signals firstMessage;
    ushort rootPath;
    readonly List<HostID> namesInitialized = new List<HostID>();
  }
}
