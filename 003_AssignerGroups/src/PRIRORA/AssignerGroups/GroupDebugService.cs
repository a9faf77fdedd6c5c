/*
 * Exposes the group tree requests over WCF and sends the results back to each client. Each client
 * session gets its own GroupDebugService. Subscribe records that session's OperationContext and
 * attaches handlers to the shared PluginSettings events, and each event is then forwarded through
 * the session's callback channel. Requests only queue work, so replies arrive later as callbacks.
 * GroupDebuggerWcfInterface opens the service endpoint.
 */
using System;
using System.ServiceModel;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using AssignerGroups;
using System.Diagnostics;

namespace PRIRORA.AssignerGroups
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    class GroupDebugService : KeepAliveService, IGroupDebugService
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GroupDebugService");
        /// <summary>
        /// Protocol version. Callbacks go only to clients whose callback GetVersion returns the
        /// same value.
        /// </summary>
        private const int CurrentVersion = 1;

        private OperationContext m_operationContext;
        /// <summary>
        /// Guards m_operationContext and the event subscription, so Subscribe, Unsubscribe and the
        /// finalizer do not interleave.
        /// </summary>
        private readonly object m_operationContextLock = new object();

        public int GetVersion()
        {
            return CurrentVersion;
        }

        public void Subscribe()
        {
            lock (this.m_operationContextLock)
            {
                // Must run inside a service call, because OperationContext.Current is set only
                // there. The channel handlers unsubscribe when the client closes or faults, which
                // stops events from being forwarded.
                m_operationContext = OperationContext.Current;
                m_operationContext.Channel.Closed += (s, a) => Unsubscribe();
                m_operationContext.Channel.Faulted += (s, a) => Unsubscribe();
                global::AssignerGroups.PluginSettings.Instance.childHandler += GroupDebuggerStatusUpdated;
                global::AssignerGroups.PluginSettings.Instance.dataList += GroupDebuggerNodeDataUpdated;
            }
        }

        public void Unsubscribe()
        {
            lock (this.m_operationContextLock)
            {
                global::AssignerGroups.PluginSettings.Instance.dataList -= GroupDebuggerNodeDataUpdated;
                global::AssignerGroups.PluginSettings.Instance.childHandler -= GroupDebuggerStatusUpdated;
                this.m_operationContext = null;
            }
        }

        public void RequestRootNode(RootNodeType rootNodeType)
        {
            global::AssignerGroups.PluginSettings.Instance.Edit(rootNodeType);
        }

        public void RequestChildrenOf(RootNodeType rootNodeType, int nodeGuid)
        {
            global::AssignerGroups.PluginSettings.Instance.ListToolbox(rootNodeType, nodeGuid);
        }

        public void RequestDetailedData(RootNodeType rootNodeType, int nodeGuid)
        {
            global::AssignerGroups.PluginSettings.Instance.JoinTextFile(rootNodeType, nodeGuid);
        }

        bool Subscribed => this.m_operationContext != null;

        /// <summary>
        /// Removes the event handlers if the session ended without calling Unsubscribe. Monitor
        /// locks are re-entrant, so Unsubscribe can take the same lock again inside this one.
        /// </summary>
        ~GroupDebugService()
        {
            lock (this.m_operationContextLock)
            {
                if (Subscribed)
                {
                    Unsubscribe();
                }
            }
        }

        /// <summary>
        /// Runs on whatever thread raised the event. Exceptions are caught and traced, so a broken
        /// client does not propagate into the raiser. Communication failures are traced as
        /// information, other failures as errors.
        /// </summary>
        void GroupDebuggerStatusUpdated(object sender, string e)
        {
            try
            {
                var callbackService = GetCallbackService();
                callbackService?.HandleStatusData(e);
            }
            catch (CommunicationException ex)
            {
                s_trace.TraceInformation("GroupDebuggerStatusUpdated failed with {0}", ex);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GroupDebuggerStatusUpdated failed with {0}", ex);
            }
        }

        void GroupDebuggerNodeDataUpdated(object sender, GroupTreeNodeData e)
        {
            try
            {
                var callbackService = GetCallbackService();
                callbackService?.HandleNodeData(e);
            }
            catch (CommunicationException ex)
            {
                s_trace.TraceInformation("GroupDebuggerNodeDataUpdated failed with {0}", ex);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GroupDebuggerNodeDataUpdated failed with {0}", ex);
            }
        }

        /// <summary>
        /// Returns null when the session is not subscribed, when no callback channel is available,
        /// or when the client's version differs; callers then skip the call. The version check is
        /// itself a call to the client on every event.
        /// </summary>
        IGroupDebugCallbackService GetCallbackService()
        {
            if (!Subscribed)
            {
                return null;
            }

            IGroupDebugCallbackService callbackService = this.m_operationContext.GetCallbackChannel<IGroupDebugCallbackService>();
            if (callbackService == null)
            {
                return null;
            }

            if (callbackService.GetVersion() != CurrentVersion)
            {
                return null;
            }
            return callbackService;
        }
    }

    /// <summary>
    /// This class creates the NetworkServiceManager for advertising the Group Debugger Service
    /// </summary>
    public class GroupDebuggerWcfInterface : Singleton<GroupDebuggerWcfInterface>
    {
        private NetworkServiceManagerLib.PerSessionManagedService m_perSessionManagedService;

        /// <summary>
        /// Creates and opens the per-session service. The service type and contract are passed as
        /// types, together with a named pipe binding from DefaultBindings.
        /// </summary>
        public static void Initialise()
        {
            Instance.RegisterActivity();
        }

        private void RegisterActivity()
        {
            this.m_perSessionManagedService = new NetworkServiceManagerLib.PerSessionManagedService(
                typeof(GroupDebugService), typeof(IGroupDebugService),
                new[] {
                    DefaultBindings.MakeLargeMessageNetPipeBinding()
                });

            m_perSessionManagedService.OpenService();
        }
    }
}
