/*
 * Keeps the process-wide list of live managed clients and exposes it as a console command.
 * ManagedClient<T> adds each instance when constructed and removes it in Close, and every list
 * access locks the list itself. The single instance is built lazily on first use of Instance, and
 * its constructor registers a Clients level with a Show command under the interpreter's Network
 * level.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace PRIRORA.NetworkClientManagerLib
{
    public class NetworkClientManager
    {
        readonly List<ManagedClient> m_clients = new List<ManagedClient>();

        public NetworkClientManager()
        {
            AddCommands();
        }

        #region Singleton
        /// <summary>
        /// Lazy&lt;T&gt; with its default constructor builds one instance even when several threads
        /// ask at once.
        /// </summary>
        static readonly Lazy<NetworkClientManager> s_instance = new Lazy<NetworkClientManager>();
        #endregion Singleton

        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("NetworkClientManager");

        public static NetworkClientManager Instance { get { return s_instance.Value; } }

        public void AddClient(ManagedClient managedClient)
        {
            lock (m_clients)
            {
                m_clients.Add(managedClient);
            }
        }

        public void RemoveClient(ManagedClient managedClient)
        {
            lock (m_clients)
            {
                // Remove matches by reference and takes out only the first match; a miss is
                // logged.
                if (!(m_clients.Remove(managedClient)))
                    Trace.TraceEvent(TraceEventType.Error, 0, "RemoveClient: Could not find client to remove {0}", managedClient);
            }
        }

        IEnumerable<ManagedClient> MakeCopy()
        {
            lock (m_clients)
            {
                // Show walks this copy, so the list lock isn't held while each client prints and
                // takes its own lock.
                return new List<ManagedClient>(m_clients);
            }
        }

        private void AddCommands()
        {
            var netLevel = Singleton<Interp>.Instance.FindOrAddLevel("Network", "Network commands.");
            var clientLevel = new CmdLevel("Clients", "Network Client Manager - see what clients we have.");
            clientLevel.AddCmd(new Cmd("Show", "Show information on all the clients we have.", Show));
            netLevel.AddCmd(clientLevel);
        }
        private void Show()
        {
            Console.WriteLine("Clients in use by this application:");
            Console.WriteLine("");
            foreach (var managedClient in MakeCopy())
            {
                managedClient.Show("    ");
                Console.WriteLine("");
            }
        }
    }
}
