using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Domains;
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
            using (var config = new ClientConfig("DanteDotNet", VendorMessageHandlerCollection.Instance, null))
            {
                return new Client(config, DapiEnvironmentAccessor.Instance.DapiEnvironment, DanteRuntime);
            }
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
        /// True while a network connection is available to reach Dante devices.
        /// </summary>
        public static bool DanteNetworkConnectionAvailable => NetworkInterface.GetIsNetworkAvailable();

        /// <summary>
        /// Raised when a network connection becomes available or is lost.
        /// </summary>
        public static event EventHandler<BoolValueEventArgs> DanteNetworkConnectionAvailableChanged;
    }
}
