/*
 * Lists every route from the source host to the destination host as an array of connection IDs,
 * searching depth first. Each step draws on two kinds of link: wired connections from the network
 * table, and transmit pairings built from compatible dynamic ports in the registry. The
 * visited-host list and the path stack are shared by all levels of the search and change as the
 * lazy iterator advances.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using PRIRORA.CmdInterp;
using Severity;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Database;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.HostGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.TypeAdapters;
using PRIRORA.UtilsLib.TypeParsers;

namespace SolraLor
{
sealed class ContextTreeDatabaseEditor
 : DisposableObject { 
 NetTable netTable;  // given network table
 PRIRORA.SolraLor.Connections.DynamicPortsRegistry portsRegistry;
 readonly PRIRORA.SolraLor.HostID sourceHost;
 readonly PRIRORA.SolraLor.HostID destinationHost;
 readonly Signals signalTypes;
 ushort maxHops;
 readonly List<PRIRORA.SolraLor.HostID> visitedHosts = new List<PRIRORA.SolraLor.HostID>();
 public ContextTreeDatabaseEditor(
 NetTable table, 
 PRIRORA.SolraLor.Connections.DynamicPortsRegistry registry, 
 PRIRORA.SolraLor.HostID source, 
 PRIRORA.SolraLor.HostID destination, 
 Signals signals)
 {
 netTable = table;
 portsRegistry = registry;
 sourceHost = source;
 destinationHost = destination;
 signalTypes = signals;
 }

 public ushort MaxHops
 { 
 get { return maxHops; }
 set { maxHops = value; }
 }


 /// <summary>
 /// Starts a fresh search from the source host each time it is enumerated; nothing runs until the
 /// caller iterates.
 /// </summary>
 public IEnumerable<ConnectionID[]> DetachProjectAndExtractControl { get { return FindRoutes(sourceHost, new Stack<ConnectionID>()); } }


 /// <summary>
 /// Visited hosts are skipped, so a route never passes through a host twice. Each recursion level
 /// adds one connection to the shared path.
 /// </summary>
 IEnumerable<ConnectionID[]> FindRoutes(PRIRORA.SolraLor.HostID host, Stack<ConnectionID> path)
 {
 visitedHosts.Add(host);
 try
 {
 foreach(ConnectionID newConnectionID in GetWiredConnections(host).Concat(GetDynamicConnections(host)))

 {
 path.Push(newConnectionID);
 PRIRORA.SolraLor.HostID lastHostID = newConnectionID.To.HostID;
 // A route ends at the first hop that reaches the destination; the search does not continue past
 // it.
 if(lastHostID == destinationHost)
 {
 // A stack enumerates top first, so Reverse puts the route in order from source to destination.
 // ToArray takes a copy, so the later Pop cannot change a route already returned.
 yield return path.Reverse().ToArray();
 }
 else if(path.Count < MaxHops)
 {
 foreach(ConnectionID[] route in FindRoutes(lastHostID, path))
 {
 yield return route;
 }
 }
 path.Pop(); // no need to clone
 }
 }
 finally
 {
 // This also runs when the caller stops iterating early, so the host is always removed from the
 // visited list.
 visitedHosts.Remove(host);
 }
 }

 IEnumerable<ConnectionID> GetDynamicConnections(PRIRORA.SolraLor.HostID host)
 { // terminals that this router can reach
 return portsRegistry
 .GetDynamicPorts(host, signalTypes)
 .SelectMany(myTerminal => portsRegistry.GetAllCompatiblePorts(myTerminal)
 .Where(terminal => terminal.HostID != host) // we cannot create a route into ourselves
 .Where(terminal => ! visitedHosts.Contains(terminal.HostID)) // we are not allowed to pass though the same host twice
 .Select(otherTerminal => new ConnectionID(myTerminal, otherTerminal, PRIRORA.SolraLor.SignalFlows.Tx)));
 }

 IEnumerable<ConnectionID> GetWiredConnections(PRIRORA.SolraLor.HostID host)
 { // just the connection on the wire
 return netTable.Connections
 .Where(connection => connection.FromTerminal.HostID == host) // connection from terminal on this host
 .Where(connection => ! visitedHosts.Contains(connection.ToTerminal.HostID)) // avoid host-cycles
 .Where(connection => connection.CarriesSignalTypes(signalTypes))
 .Where(connection => connection.Redundancy.Equals(PRIRORA.NetworkTypes.IODevice.RedundancyRank.Normal))
 .Select(connection => connection.NetID);
 }

 protected override void Dispose(bool canDisposeManagedResources)
 { 
 try 
 {
 if(canDisposeManagedResources)
 {
 portsRegistry = null;
 netTable = null;
 }
 } 
 finally 
 {
 base.Dispose(canDisposeManagedResources);
 }
 }
 }
}
