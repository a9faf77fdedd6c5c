/*
 * Keeps a process-wide list of every ConnectedManagedClient and prints them from a console
 * command. The one instance is built lazily on first use of Instance. Its constructor adds a
 * "ConnectedClients" level, holding a "Show" command, under the interpreter's "Network" level.
 * Each ConnectedManagedClient adds itself from its own constructor. Every access to the list locks
 * the list itself. ShowClients prints from a copy, so clients can be added or removed while it
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace NetworkConnectedClientManager
{
    class ConnectedClientList
    {
        /// <summary>
        /// Lazy&lt;T&gt; without a factory calls the public parameterless constructor, which is why
        /// that constructor is public. The default mode creates exactly one instance even if
        /// several threads race on first access.
        /// </summary>
        private static readonly Lazy<ConnectedClientList> instance = new Lazy<ConnectedClientList>();
        private static readonly SeverityTraceSource trace = new SeverityTraceSource( "ConnectedNetworkClientManager" );

        readonly List<ConnectedManagedClient> clients = new List<ConnectedManagedClient>();

        /// <summary>
        /// Singleton access point.
        /// </summary>
        public static ConnectedClientList Instance
        {
            get
            {
                return instance.Value;
            }
        }

        public ConnectedClientList()
        {
            RegisterCommands();
        }

        public void AddClient(ConnectedManagedClient client)
        {
            lock (clients)
            {
                clients.Add(client);
            }
        }

        public void RemoveClient(ConnectedManagedClient client)
        {
            lock (clients)
            {
                // Remove deletes only the first matching entry and returns false when none is
                // found. A client added twice therefore needs two removals.
                if (!clients.Remove(client))
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "RemoveClient: Could not find client to remove {0}", client);
                }
            }
        }

        IEnumerable<ConnectedManagedClient> GetClients()
        {
            lock (clients)
            {
                // The copy is returned so callers can enumerate it outside the lock.
                return new List<ConnectedManagedClient>( clients );
            }
        }

        void RegisterCommands()
        {
            CmdLevel level = new CmdLevel( "ConnectedClients", "Connected Network Client Manager - see what connected clients we have." );
            level.AddCmd( new Cmd( "Show", "Show information on all the connected clients we have.", ShowClients ) );
            Singleton<Interp>.Instance.FindOrAddLevel( "Network" ).AddCmd( level );
        }

        void ShowClients()
        {
            Console.WriteLine( "Connected clients in use by this application:" );
            Console.WriteLine();

            // Show on each client reads its state without that client's lock, so the output is a
            // best-effort snapshot.
            foreach( ConnectedManagedClient client in GetClients() )
            {
                client.Show( "    " );
                Console.WriteLine();
            }
        }
    }
}
