using System;
using System.Diagnostics;
using System.Threading;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet;
using PRIRORA.Severity;

namespace PRIRORA.TempestDante
{
    /// <summary>
    /// Service discovery (DNS-SD) browsing of Dante devices on the process's browser: one browse on
    /// request, or a browse repeated by a timer between BrowseStartTimer and BrowseStopTimer.
    /// </summary>
    public sealed class ServiceDiscoveryManager
    {
        private static readonly Lazy<ServiceDiscoveryManager> instance =
            new Lazy<ServiceDiscoveryManager>(() => new ServiceDiscoveryManager());

        /// <summary>The time between the browses of the browse loop.</summary>
        private static readonly TimeSpan BrowseLoopInterval = TimeSpan.FromSeconds(10);

        public static readonly SeverityTraceSource Trace =
            new SeverityTraceSource("TempestDante.ServiceDiscovery", SourceLevels.Information);

        private readonly object syncLock = new object();
        private Timer browseTimer;

        private ServiceDiscoveryManager()
        {
        }

        public static ServiceDiscoveryManager Instance => instance.Value;

        /// <summary>
        /// Asks the browser to rediscover the devices on the network; the browser runs the request
        /// on its own work loop.
        /// </summary>
        public void BrowseInvoke()
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Service discovery browse requested.");
            DanteAPI.Browser.RequestRediscover(new RediscoverRequest
            {
                Callback = request => Trace.TraceEvent(
                    request.WasSuccessful ? TraceEventType.Verbose : TraceEventType.Warning, 0,
                    "Service discovery browse {0}.", request.WasSuccessful ? "done" : "failed")
            });
        }

        /// <summary>Starts the browse loop; a loop already running is left as it is.</summary>
        public void BrowseStartTimer()
        {
            lock (syncLock)
            {
                if (browseTimer != null)
                {
                    Trace.TraceEvent(TraceEventType.Information, 0, "Service discovery browse loop already running.");
                    return;
                }
                browseTimer = new Timer(state => BrowseInvoke(), null, TimeSpan.Zero, BrowseLoopInterval);
            }
            Trace.TraceEvent(TraceEventType.Information, 0, "Service discovery browse loop started.");
        }

        /// <summary>Stops the browse loop, if one runs.</summary>
        public void BrowseStopTimer()
        {
            lock (syncLock)
            {
                if (browseTimer == null)
                {
                    Trace.TraceEvent(TraceEventType.Information, 0, "Service discovery browse loop not running.");
                    return;
                }
                browseTimer.Dispose();
                browseTimer = null;
            }
            Trace.TraceEvent(TraceEventType.Information, 0, "Service discovery browse loop stopped.");
        }
    }
}
