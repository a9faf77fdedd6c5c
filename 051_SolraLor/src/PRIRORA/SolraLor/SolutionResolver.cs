/*
 * Enumerates every acyclic route from a begin host to an end host, where each hop is either a
 * fixed net-table connection or a pairing of compatible dynamic ports, and every hop must carry
 * the configured signals. GetRoutes runs a lazy depth-first search. It pushes connections onto a
 * shared stack and records the current path's hosts in visitedHosts. When a hop reaches the end
 * host, it yields a copy of the stack. The candidate filters read visitedHosts while being
 * iterated, so the traversal state lives in the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Connections;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
  /// <summary>
  /// Responsible for registering the routes through which a signal may traverse through the different computers in
  /// a network. AKA IO Resolver; Routing Registerer.
  /// </summary>
  sealed internal class SolutionResolver : DisposableObject
  {
    private NetTable netTable;
    private Connections.DynamicPortsRegistry dynamicPortsRegistry;
    private readonly HostID beginHost;
    private readonly HostID endHost;
    private readonly Signals signals;
    private ushort maxHops;
    /// <summary>
    /// Hosts on the current path; candidate filters exclude them, so no route revisits a host.
    /// </summary>
    private readonly List<HostID> visitedHosts = new List<HostID>();

    public SolutionResolver(NetTable netTable, Connections.DynamicPortsRegistry dynamicPortsRegistry, HostID beginHost, HostID endHost, Signals signals)
    {
      PriroraAssert.Assert(netTable != null, "netTable is null");
      PriroraAssert.Assert(dynamicPortsRegistry != null, "dynamicPortsRegistry is null");
      // A route always has at least one hop, so identical endpoints could never produce one.
      PriroraAssert.Assert(beginHost != endHost, "beginHost is the same as the endHost");
      this.netTable = netTable;
      this.dynamicPortsRegistry = dynamicPortsRegistry;
      this.beginHost = beginHost;
      this.endHost = endHost;
      this.signals = signals;
    }
    /// <summary>
    /// Defaults to 0. In that case Count is 1 after the first push, so only single-hop routes
    /// straight to the end host are yielded.
    /// </summary>
    public ushort MaxHops
    {
      get
      {
        return this.maxHops;
      }
      set
      {
        this.maxHops = value;
      }
    }
    /// <summary>
    /// Get all acyclic routes for the configured route parameters.
    /// </summary>
    public IEnumerable<Connections.ConnectionID[]> NavigateToolbar
    {
      get
      {
        // Each enumeration starts with a fresh, empty stack that the search pushes to and pops
        // from.
        return this.GetRoutes(this.beginHost, new Stack<Connections.ConnectionID>());
      }
    }
    #region Methods
    /// <summary>
    /// Return all acyclic routes from the given host to the end host.
    /// </summary>
    IEnumerable<Connections.ConnectionID[]> GetRoutes(HostID host, Stack<Connections.ConnectionID> route)
    {
      // Registered before the candidates are enumerated, so the lazy filters already exclude this
      // host.
      this.visitedHosts.Add(host);
      try
      {
      IEnumerable<Connections.ConnectionID>[] candidates = new IEnumerable<Connections.ConnectionID>[2];
      candidates[0] = this.GetDirectRoutes(host);
      candidates[1] = this.GetDynamicRoutes(host);
      // Direct connections are tried before dynamic ones.
      foreach (var connection in Enumerables.Flatten(candidates))
      {
        route.Push(connection);
        HostID nextHost;
        {
          var terminal = connection.To;
          nextHost = terminal.HostID;
        }
        if (nextHost == this.endHost)
        {
          // A stack enumerates top-first, so reversing gives begin-to-end order. ToArray detaches
          // the result from later pushes and pops.
          IEnumerable<Connections.ConnectionID> reversed = route.Reverse();
          yield return reversed.ToArray();
        }
        else
        {
          // With MaxHops 3, a third hop that misses the end host is dropped instead of recursed
          // into.
          if (route.Count >= this.MaxHops)
          {
            route.Pop();
            continue;
          }
          {
            foreach (Connections.ConnectionID[] subRoute in this.GetRoutes(nextHost, route))
            {
              yield return subRoute;
            }
          }
        }
        // Restores the stack so the next candidate starts from the same prefix.
        route.Pop();
      }
      }
      finally
      {
      // The finally also runs when a consumer stops enumerating early, which keeps visitedHosts
      // consistent.
      this.visitedHosts.Remove(host);
      }
    }
    /// <summary>
    /// Return all single-hop routes from the given host through dynamic ports.
    /// </summary>
    private IEnumerable<Connections.ConnectionID> GetDynamicRoutes(HostID host)
    {
      // Pairs each of the host's dynamic ports carrying the signals with every compatible port on
      // another unvisited host, as a Tx connection.
      return this.dynamicPortsRegistry.GetDynamicPorts(host, this.signals).SelectMany(from =>
        this.dynamicPortsRegistry.GetAllCompatiblePorts(from)
          .Where(to => to.HostID != host)
          .Where(to => !this.visitedHosts.Contains(to.HostID))
          .Select(to => new Connections.ConnectionID(from, to, SignalFlows.Tx)));
    }
    /// <summary>
    /// Return all single-hop routes from the given host through fixed connections.
    /// </summary>
    private IEnumerable<Connections.ConnectionID> GetDirectRoutes(HostID host)
    {
      // Keeps only connections leaving this host for an unvisited host that carry the signals and
      // have the default redundancy rank.
      return this.netTable.Connections.Where(c =>
        c.FromTerminal.HostID == host
        && !this.visitedHosts.Contains(c.ToTerminal.HostID)
        && c.CarriesSignalTypes(this.signals)
        && c.Redundancy.Equals(default(PRIRORA.NetworkTypes.IODevice.RedundancyRank))).Select(x => x.NetID);
    }
    #endregion Methods
    #region Disposable
    /// <summary>
    /// Managed references are released only on explicit disposal; the base dispose runs regardless.
    /// </summary>
    protected override void Dispose(bool canDisposeManagedResources)
    {
      try
      {
        if (canDisposeManagedResources)
        {
          this.dynamicPortsRegistry = null;
          this.netTable = null;
        }
      }
      finally
      {
        base.Dispose(canDisposeManagedResources);
      }
    }
    #endregion Disposable
  }
}
