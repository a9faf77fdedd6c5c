using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Domains;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DanteDotNet
{
    /// <summary>
    /// The process-wide entry point to the managed Dante layer: the shared runtime and the
    /// objects that run on it, each built on first use. Import with <c>using static</c>.
    /// </summary>
    public static class DanteAPI
    {
        private static readonly Lazy<DomainHandler> domainHandler = new Lazy<DomainHandler>(
            () => new DomainHandler(DapiEnvironmentAccessor.Instance.DapiEnvironment, DanteRuntime));

        private static readonly Lazy<Browser> browser = new Lazy<Browser>(() =>
        {
            BrowserProvider.Instance.BuildBrowser(DapiEnvironmentAccessor.Instance.DapiEnvironment, new TraceSource("Browser"));
            var built = BrowserProvider.Instance.Browser;
            built.Start(null);
            return built;
        });

        private static readonly Lazy<Client> conMonClient = new Lazy<Client>(() =>
        {
            using (var config = new ClientConfig("DanteDotNet", VendorMessageHandlerCollection.Instance, new DevicesStatusUpdateHandler(new TraceSource("DevicesStatusUpdateHandler"))))
            {
                return new Client(config, DapiEnvironmentAccessor.Instance.DapiEnvironment, DanteRuntime);
            }
        });

        private static readonly Lazy<Devices> devices = new Lazy<Devices>(() =>
        {
            var built = new Devices(DapiEnvironmentAccessor.Instance.DapiEnvironment, DanteRuntime);
            built.Initialise();
            return built;
        });

        static DanteAPI()
        {
            NetworkChange.NetworkAvailabilityChanged += (sender, e) =>
                DanteNetworkConnectionAvailableChanged?.Invoke(null, BoolValueEventArgs.GetBoolValueEventArgs(e.IsAvailable));
        }

        /// <summary>
        /// The Dante runtime all of the layer's objects share.
        /// </summary>
        public static DanteRuntime DanteRuntime => DanteRuntimeAccessor.Instance.DanteRuntime;

        /// <summary>
        /// The handler of the Dante domain this process is in.
        /// </summary>
        public static DomainHandler DomainHandler => domainHandler.Value;

        /// <summary>
        /// The network browser, built and started on first use.
        /// </summary>
        public static Browser Browser => browser.Value;

        /// <summary>
        /// The process's ConMon client, built on first use on the shared runtime.
        /// </summary>
        public static Client ConMonClient => conMonClient.Value;

        /// <summary>
        /// True once the ConMon client has been built.
        /// </summary>
        public static bool ConMonClientExists => conMonClient.IsValueCreated;

        /// <summary>
        /// A new ConMon manager client of this process on the shared runtime; the caller disposes it.
        /// </summary>
        public static ConMonManagerClient CreateConMonManagerClientInstance()
        {
            return new ConMonManagerClient(DapiEnvironmentAccessor.Instance.DapiEnvironment, DanteRuntime, Process.GetCurrentProcess().ProcessName);
        }

        /// <summary>
        /// The routing devices collection, built on first use on the shared runtime.
        /// </summary>
        public static Devices Devices => devices.Value;

        /// <summary>
        /// The OS indices of the network interfaces routing devices are opened on, one per Dante
        /// network; null opens them on the default interface.
        /// </summary>
        public static int[] NetworkInterfaceIndices { get; set; }

        /// <summary>
        /// The names of the local network interfaces of the Dante networks, in the order of
        /// <see cref="NetworkInterfaceIndices"/>; one unnamed (default) interface when none is set.
        /// </summary>
        public static string[] NetworkInterfaceNames
        {
            get
            {
                var indices = NetworkInterfaceIndices;
                if (indices == null) return new string[1];
                var nics = NetworkInterface.GetAllNetworkInterfaces();
                return indices.Select(index => nics.FirstOrDefault(nic => nic.Supports(NetworkInterfaceComponent.IPv4) && nic.GetIPProperties().GetIPv4Properties()?.Index == index)?.Name).ToArray();
            }
        }

        /// <summary>
        /// True while a network connection is available to reach Dante devices.
        /// </summary>
        public static bool DanteNetworkConnectionAvailable => NetworkInterface.GetIsNetworkAvailable();

        /// <summary>
        /// Raised when a network connection becomes available or is lost.
        /// </summary>
        public static event EventHandler<BoolValueEventArgs> DanteNetworkConnectionAvailableChanged;
    }
}
