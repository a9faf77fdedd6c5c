/*
 * Lists loop-free routes from a start host to a destination host as arrays of ConnectionID, using
 * a lazy depth-first search over two kinds of edge. One kind is the Main-redundancy NetTable
 * connections that carry the requested signals. The other is Tx links built from dynamic ports to
 * compatible ports in the DynamicPortsRegistry. One traversed-path stack and one visited-host list
 * are shared across the recursion and changed as it descends and returns. MaxHops should be set
 * before Paths is enumerated: at its default of zero, only direct single-connection paths are
 * found.
 */
namespace PRIRORA.SolraLor
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using PRIRORA.SolraLor.Connections;
   using PRIRORA.NetworkTypes.IODevice;
   using PRIRORA.UtilsLib;

   internal sealed class PathTable : DisposableObject
   {
      private NetTable netTable;
      private DynamicPortsRegistry dynamicPortsRegistry;
      private readonly HostID startHostID;
      private readonly HostID destinationHostID;
      private readonly Signals flows;
      private ushort maxHops;
      /// <summary>
      /// Holds the hosts on the current recursion path, and Local and Remote drop edges into them,
      /// which prevents cycles. Because it is a field, overlapping enumerations of Paths share it.
      /// </summary>
      private readonly List<HostID> visitedHosts = new List<HostID>( );

      public PathTable( NetTable netTable, DynamicPortsRegistry dynamicPortsRegistry, HostID startHostID, HostID destinationHostID, Signals flows )
      {
         PriroraAssert.Assert( netTable != null, "netTable is null" );
         PriroraAssert.Assert( dynamicPortsRegistry != null, "dynamicPortsRegistry is null" );
         PriroraAssert.Assert( startHostID != destinationHostID, "beginHost is the same as the endHost" );

         this.netTable = netTable;
         this.dynamicPortsRegistry = dynamicPortsRegistry;
         this.startHostID = startHostID;
         this.destinationHostID = destinationHostID;
         this.flows = flows;
      }

      public ushort MaxHops
      {
         get { return maxHops; }
         set { maxHops = value; }
      }

      public IEnumerable<ConnectionID[]> Paths
      {
         // Each read starts a new lazy search with an empty stack, and nothing runs until the
         // result is enumerated.
         get { return IterateThroughDestinationHosts( startHostID, new Stack<ConnectionID>( ) ); }
      }

      /// <summary>
      /// Recursively iterate through our possible paths until we run into terminal reaching the destination terminal we are
      /// looking for. Recursion is bounded to preserve DFS pessimistic performance by checking for the current configured number of
      /// maximum hops between any two terminals
      /// </summary>
      /// <param name="root">The host to continue the search from.</param>
      /// <param name="traversedPath">The connections traversed so far.</param>
      /// <returns>Every path reaching the destination host.</returns>
      private IEnumerable<ConnectionID[]> IterateThroughDestinationHosts( HostID root, Stack<ConnectionID> traversedPath )
      {
         // Root is marked before its edges are collected so that no edge leads back to it. The
         // finally unmarks it even if the caller stops enumerating early, which lets other
         // branches pass through this host.
         visitedHosts.Add( root );
         try
         {

         var local = Local( root );
         var remote = Remote( root );

         foreach( var connection in Enumerables.Flatten( local, remote ) )
         {
            traversedPath.Push( connection );
            var connectionTerminalHostID = connection.To.HostID;

            if( connectionTerminalHostID == destinationHostID )
            {
               // A stack enumerates newest first, so Reverse restores start-to-destination order.
               // ToArray copies the path because the stack keeps changing; for example, pushing A
               // then B yields [A,B].
               yield return traversedPath.Reverse().ToArray();
            }
            else if( traversedPath.Count < MaxHops )
            {
               // Count already includes the connection just pushed. With MaxHops 3, recursion
               // happens only at counts 1 and 2, so a path holds at most 3 connections.
               foreach( var foundPath in IterateThroughDestinationHosts( connectionTerminalHostID, traversedPath ) )
               {
                  yield return foundPath;
               }
            }

            // Popping after every edge, including one that reached the destination, restores the
            // stack for the next sibling connection.
            traversedPath.Pop();
         }

         }
         finally
         {
         visitedHosts.Remove( root );
         }
      }

      private IEnumerable<ConnectionID> Local( HostID root )
      {
         // An edge counts only if it leaves root, enters an unvisited host, carries the requested
         // signal types and has Main redundancy.
         return
            netTable.Connections
               .Where( c => c.FromTerminal.HostID == root && !visitedHosts.Contains( c.ToTerminal.HostID ) && c.CarriesSignalTypes( flows ) && c.Redundancy.Equals( RedundancyRank.Main ) )
               .Select( c => c.NetID );
      }

      private IEnumerable<ConnectionID> Remote( HostID root )
      {
         // Each dynamic port of root for these flows is paired with every compatible port on a
         // different, unvisited host, and each pair becomes a Tx connection.
         var remoteForConnection =
            from port in dynamicPortsRegistry.GetDynamicPorts( root, flows )
            from connection in dynamicPortsRegistry.GetAllCompatiblePorts( port )
            where connection.HostID != root
            where !visitedHosts.Contains( connection.HostID )
            select new ConnectionID( port, connection, SignalFlows.Tx );

         return remoteForConnection;
      }

      protected override void Dispose( bool disposing )
      {
         try
         {
            if( disposing )
            {
               // Only the two non-readonly references are released, and the host IDs and flows
               // stay as they are.
               dynamicPortsRegistry = null;
               netTable = null;
            }
         }
         finally
         {
            base.Dispose( disposing );
         }
      }
   }
}
