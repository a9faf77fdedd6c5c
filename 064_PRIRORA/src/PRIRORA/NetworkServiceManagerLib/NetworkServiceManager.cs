/*
 * Keeps a process-wide registry of ManagedService objects and restarts them on demand, either from
 * interpreter commands or when the host's IP address changes. The lazily created Instance
 * registers for IP change notifications and adds a Services command level under Network in its
 * constructor, so both hooks exist before any service is added. AddService stores a service under
 * a lock and forwards its StateChanged events as ServiceStateChanged. Every restart and listing
 * path works on a copy from GetServiceList, so services are restarted without the list lock held.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkServiceManagerLib
{
    public class NetworkServiceManager
    {
        public NetworkServiceManager()
        {
            // OnIpAddressChanged is handed over here, and the returned address is only logged.
            string ipAddress = Singleton<HostNetworkInfo>.Instance.RegisterAndGetCurrentIpAddress(OnIpAddressChanged);

            s_trace.TraceEvent(TraceEventType.Information, 0, "Starting with IP address \"{0}\"", ipAddress);

            AddCommands();
        }

        public static NetworkServiceManager Instance => s_instance.Value;

        public event EventHandler<EventArgs> ServiceStateChanged;

        public string NetworkComponentPart => m_networkComponentTypePart;

        public void SetComponentTypePart(string networkComponentTypePart)
        {
            // Only the first non-null value sticks: later calls are logged as errors and ignored.
            // A null argument leaves the field unset, so a later call can still set it.
            if (m_networkComponentTypePart == null)
            {
                m_networkComponentTypePart = networkComponentTypePart;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SetComponentTypePart: Is already set.");
            }
        }

        void RestartAllServices()
        {
            foreach (var service in GetServiceList())
            {
                RestartService(service);
            }
        }

        void RestartTcpIpServices()
        {
            var serviceList = GetServiceList();
            // Called by the IP-change handler, so services without a TCP/IP endpoint keep running
            // across an address change.
            foreach (var service in serviceList.Where(s => s.ProvidesTcpIpEndpoint()))
            {
                RestartService(service);
            }
        }

        void RestartService(ManagedService service)
        {
            // Failures are logged per service, so one failed restart does not stop the callers'
            // loops from restarting the remaining services.
            try
            {
                service.RestartService();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "RestartService: Exception restarting service {0} {1}", service.ServiceTypeName, ex);
            }
        }

        void OnIpAddressChanged(object sender, IpAddressChangeEventArgs e)
        {
            try
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, 
                    "OnIpAddressChange: restarting services as IP address changed from {0} to {1}", e.OldIpAddress, e.NewIpAddress);

                RestartTcpIpServices();
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OnIpAddressChanged: Got exception {0}", ex);
            }
        }

        public void AddService(ManagedService service)
        {
            lock (m_services)
            {
                m_services.Add(service);
            }

            // Subscribed after the lock is released. A service added twice appears twice in the
            // list and raises ServiceStateChanged twice per change.
            service.StateChanged += OnServiceStateChanged;
        }

        void OnServiceStateChanged(object sender, EventArgs e)
        {
            // The manager becomes the sender and the service's own event arguments are dropped, so
            // subscribers learn only that some service changed.
            ServiceStateChanged?.Invoke(this, new EventArgs());
        }

        public List<ManagedService> GetServiceList()
        {
            lock (m_services)
            {
                // Returns a copy, so callers can iterate and restart services while other threads
                // add to the list.
                return new List<ManagedService>(m_services);
            }
        }

        void AddCommands()
        {
            CmdLevel currentLevel = Singleton<Interp>.Instance.FindOrAddLevel("Network", "Network commands.");
            // The Services level gets all its commands before it is attached under the Network
            // level.
            CmdLevel level = new CmdLevel("Services", "Network Service Manager - see what services we're hosting.");

            level.AddCmd(new Cmd("Show", "Show information on all the services we're hosting.", ShowCmd));
            level.AddCmd(new Cmd("RestartAll", "Restart all hosted services.", RestartAllCmd));
            level.AddCmd(new Cmd("RestartAllTcp", "Restart all hosted services.", RestartAllTcpCmd));
            level.AddCmd(new Cmd("Restart", "<service name> Restart the selected service(s)", RestartCmd,
                new MandatoryArgument("servicename", "Service name or part of name")));

            currentLevel.AddCmd(level);
        }

        void RestartCmd(UserArgumentValues args)
        {
            args.GetValueForArgument("servicename", out string name);

            Console.WriteLine("Restarting all services whose name contains \"{0}\"", name);

            foreach (var service in GetServiceList())
            {
                // Case-sensitive substring match on the type name, so one argument can restart
                // several services. For example, "Quote" matches both "IQuoteFeed" and
                // "QuoteAdmin", and an empty string matches every service.
                if (service.ServiceTypeName.Contains(name))
                {
                    RestartService(service);
                }
            }
        }

        void RestartAllCmd()
        {
            Console.WriteLine("Restarting all hosted services.");
            RestartAllServices();
        }

        void RestartAllTcpCmd()
        {
            Console.WriteLine("Restarting all hosted services with a TCP/IP endpoint.");
            RestartTcpIpServices();
        }

        void ShowCmd()
        {
            Console.WriteLine("Services hosted by this application:");
            foreach (var service in GetServiceList())
            {
                service.Show("    ");
            }
        }

        /// <summary>
        /// Lazy with its default constructor builds the manager on first access to Instance, using
        /// the public parameterless constructor, with thread-safe initialisation.
        /// </summary>
        static readonly Lazy<NetworkServiceManager> s_instance = new Lazy<NetworkServiceManager>();
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(NetworkServiceManager), SourceLevels.Information);

        string m_networkComponentTypePart;
        readonly List<ManagedService> m_services = new List<ManagedService>();
    }
}
