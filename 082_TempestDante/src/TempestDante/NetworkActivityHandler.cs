#region Imports

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

using Channel = DanteFacade.Browsing.Channel;
using Device = DanteFacade.Browsing.Device;

using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;

#endregion Imports
namespace TempestDante
{
    #region Private Class: NetworkActivityHandler

    /// <summary>
    /// Moves browser node events onto one background thread, then hands each to the remote clients
    /// whose filters match the node.
    /// </summary>
    internal sealed class NetworkActivityHandler : IDisposable
    {
        #region Private Constants

        public const string
            BrowserName = "TempestDante.Browser";

        #endregion Private Constants

        #region Constructor(s)

        /// <summary>
        /// Initializes instances of this type with the specified parameters.
        /// </summary>
        /// <param name="environment">The environment in which to operate.</param>
        /// <param name="remoteClients">
        /// Used by a NodeSpecification to identify the devices that react to the network activity.
        /// </param>
        public NetworkActivityHandler(PRIRORA.DanteDotNet.Environment environment, RemoteClient[] remoteClients)
        {
            // The browser gets its own trace source under the same name as the browser.
            m_browserBrowser = new Browser(BrowserName, environment,
                                           new SeverityTraceSource(BrowserName, true));
            m_remoteClients = remoteClients;
            // Background thread, so it never keeps the process alive at exit.
            Thread thread = new Thread(ProcessNetworkActivity)
            {
                IsBackground = true,
                Name = GetType() + ".NetworkActivityThread"
            };
            m_networkActivityThread = thread;
        }

        #endregion Constructor(s)

        #region Public Methods

        /// <summary>
        /// Activate this instance.
        /// Handling of events begins.
        /// </summary>
        /// <returns>True if this instance was not already active.</returns>
        public bool Activate()
        {
            // The thread object is created once in the constructor; a second Activate after
            // Deactivate returns false only while m_alive is set, and restarting a finished thread
            // would throw.
            if (m_alive) return false;

            // The thread is registered before it starts and m_alive is set before Start so the
            // loop condition holds on entry.
            ThreadManager.Add(m_networkActivityThread);
            m_alive = true;
            m_networkActivityThread.Start();
            return true;
        }
        /// <summary>
        /// Deactivate this instance.
        /// Handling of events ceases. 
        /// </summary>
        /// <returns>True if this instance was already active.</returns>
        public bool Deactivate()
        {
            if (!m_alive) return false;

            // Cancelling the token ends the blocking enumeration; the token source is never reset,
            // so this instance cannot resume after cancellation.
            m_receivedNetworkActivity.Cancel();
            m_alive = false;
            return true;
        }

        /// <summary>
        /// Subscribes to the browser's node events and starts browsing.
        /// </summary>
        private void StartBrowsing()
        {
            m_browserBrowser.NodeAdded += HandleNodeAdded;
            m_browserBrowser.NodeModified += HandleNodeModified;
            m_browserBrowser.NodeRemoved += HandleNodeRemoved;
            m_browserBrowser.Start();
        }

        /// <summary>
        /// Unsubscribes in reverse order of StartBrowsing after the browser stops, so no handler
        /// runs on a stopped browser.
        /// </summary>
        private void StopBrowsing()
        {
            m_browserBrowser.Stop();
            m_browserBrowser.NodeRemoved -= HandleNodeRemoved;
            m_browserBrowser.NodeModified -= HandleNodeModified;
            m_browserBrowser.NodeAdded -= HandleNodeAdded;
        }

        private void
            ProcessNetworkActivity()
        {
            PRIRORA.UtilsLib.ThreadManager.AddAndSetDebugName(m_networkActivityThread.Name);
            // Browsing starts on the worker thread, so node events begin only once the consumer is
            // running.
            StartBrowsing();

            try
            {
                // Cancellation of the token surfaces as an OperationCanceledException, caught below
                // as a normal end; the finally block still runs.
                while (m_alive && !ProcessUtil.ApplicationIsShuttingDown)
                {
                    // Blocks until an activity is queued; activities are handled strictly in
                    // arrival order.
                    foreach (NetworkActivity networkActivity in
                            m_bufferedNetworkActivities.GetConsumingEnumerable(m_receivedNetworkActivity.Token))
                    {
                        var networkActivity1 = networkActivity;
                        // Filtering is evaluated per activity, so a client's current NodeFilters
                        // applies.
                        var clients = m_remoteClients.FilterFor(networkActivity.Node);

                        foreach (RemoteClient client in clients)
                        {
                            networkActivity1.NotifyClient(client);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation by Deactivate ends the worker normally.
            }
            finally
            {
                // Runs on any exit, including cancellation, so the browser is always stopped and
                // handlers detached.
                StopBrowsing();
                ThreadManager.ClearDebugName();
            }
        }

        private void
            EnqueueNetworkActivity(NodeSpecification node, Action
                <RemoteClient, NodeSpecification>
                networkActivityHandlerAction)
        {
            // After Dispose calls CompleteAdding, events still arriving from the browser are
            // dropped silently.
            if (!m_bufferedNetworkActivities.IsAddingCompleted)
            {
                try
                {
                    // Add can still throw if adding completes between the check and this call;
                    // that is caught below.
                    m_bufferedNetworkActivities.Add(
                                                    new NetworkActivity(node, networkActivityHandlerAction)
                                                   );
                }
                catch (InvalidOperationException ioe)
                {
                    TRACE.TraceEvent(
                                     TraceEventType.Error, 0,
                                     "Failed to enqueue network activity for processing: " + ioe.Message
                                    );

                    // Rethrown only when the process is configured to terminate on unhandled
                    // exceptions; otherwise the activity is lost after logging.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
                }
            }
        }

        private void HandleNodeAdded(object sender, NodeEventArgs e)
        {
            var node = e.Node;
            EnqueueNetworkActivity(node, NotifyNodeDetected);
        }

        private void HandleNodeModified(object sender, NodeEventArgs e)
        {
            var node = e.Node;
            EnqueueNetworkActivity(node, NotifyNodeModified);
        }

        private void HandleNodeRemoved(object sender, NodeEventArgs e)
        {
            var node = e.Node;
            EnqueueNetworkActivity(node, NotifyNodeRemoved);
        }

        #endregion Public Methods

        #region Interface: IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <exception name="Exception">Other derived exceptions may be thrown.</exception>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implements the dispose logic for this type.
        /// </summary>
        /// <param name="isDisposing"></param>
        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // Completing adding before deactivating stops new activities from being queued
                // while the worker is cancelled.
                m_bufferedNetworkActivities.CompleteAdding();
                Deactivate();
            }
        }

        #endregion Interface: IDisposable

        #region Lambdas

        /// <summary>
        /// Applied to clients for nodes added by the browser.
        /// </summary>
        private static void NotifyNodeDetected(RemoteClient
           remoteClient, NodeSpecification node)
        {
            remoteClient.NetworkActivityHandler.ProcessNodeDetected(node);
        }

        /// <summary>
        /// Applied to clients for nodes modified by the browser.
        /// </summary>
        private static void NotifyNodeModified(RemoteClient
           remoteClient, NodeSpecification node)
        {
            remoteClient.NetworkActivityHandler.ProcessNodeModified(node);
        }

        /// <summary>
        /// Applied to clients for nodes removed by the browser.
        /// </summary>
        private static void NotifyNodeRemoved(RemoteClient
           remoteClient, NodeSpecification node)
        {
            // Only removals are traced, at verbose level.
            TRACE.TraceEvent(TraceEventType.Verbose,
                0, "Notifying {0} of removal of {1}", remoteClient, node);
            remoteClient.NetworkActivityHandler.ProcessNodeRemoved(node);
        }

        #endregion Lambdas

        #region Fields

        private static readonly SeverityTraceSource TRACE = SeverityTraceSource.Build<NetworkActivityHandler>(true);

        private readonly Browser m_browserBrowser;
        private readonly RemoteClient[] m_remoteClients;
        private readonly Thread m_networkActivityThread;

        private readonly
            BlockingCollection<NetworkActivity>
            m_bufferedNetworkActivities = new BlockingCollection<NetworkActivity>(new ConcurrentQueue<NetworkActivity>());

        private readonly CancellationTokenSource m_receivedNetworkActivity = new CancellationTokenSource();

        private volatile bool m_alive;

        #endregion Fields
    }

    #endregion Private Class: NetworkActivityHandler
}
