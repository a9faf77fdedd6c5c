/*
 * Shared MEF-exported environment for the Dante I/O device client, held as a single static
 * instance. Construction registers it with ConMonClientProvider and then records it, and a second
 * construction throws. Whenever the ConMon client changes, each imported IConMonClientUser
 * receives the new client, and ClientAvailable is raised if that client is not null. Metering is
 * reported as on only when both the configuration switch and the base class allow it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;

using PRIRORA.UtilsLib;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.TempestDante.Metering;

namespace TempestDante.IODevice
{
    [Export(typeof(PRIRORA.TempestDante.TempestDanteEnvironment)), PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DanteDeviceIOEnvironment : PRIRORA.TempestDante.TempestDanteEnvironment, IProvidesConMonClient
    {
        /// <summary>
        /// Filled by MEF and exposed to the base class through NetworkActivityHandler.
        /// </summary>
        [Import] private BrowsedDeviceNetworkActivityHandler               networkActivityHandler;
        /// <summary>
        /// Every imported user is handed the current client on each client change, including a null
        /// one.
        /// </summary>
        [ImportMany] private IEnumerable<IConMonClientUser> components;

        private static readonly object InstanceLock = new object();
        /// <summary>
        /// Set once under InstanceLock by the constructor and read through Instance.
        /// </summary>
        private static DanteDeviceIOEnvironment  instance;

        private EventHandler                              clientAvailableHandler;
        /// <summary>
        /// Only nodes whose device reports the audio network as enabled are kept, and a device gone
        /// from the network whose name no longer browses (its Offline status reaches the drivers).
        /// </summary>
        private readonly PRIRORA.TempestDante.NodeFilterSpecification nodeFilters = new PRIRORA.TempestDante.NodeFilterSpecification(new[] { new PRIRORA.TempestDante.NodeFilter(node => node is DanteFacade.Browsing.Device device
            && (device.IsDanteEnabled || device.IsInvalidated && !DanteFacade.Browsing.Device.GetAllValidDevices().Any(browsed => browsed.Name == device.Name))) });

        private DanteDeviceIOEnvironment()
            : base(PRIRORA.TempestDante.Metering.MeteringServer.Instance)
        {
            ConMonClientProvider.Instance.RegisterProvider(this);

            lock (InstanceLock)
            {
                // A second construction fails here, after it has already registered with
                // ConMonClientProvider.
                if (instance != null)
                    throw new InvalidOperationException(string.Concat(GetType(), " has already been initialised"));

                instance = this;
            }
        }

        internal static DanteDeviceIOEnvironment Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    // Asserts that construction has happened, then returns the stored instance,
                    // which is null if the assert does not stop execution.
                    PriroraAssert.Assert(instance != null, "TempestDanteEnvironment Instance used before construction.");
                    return instance;
                }
            }
        }

        public override string Name { get { return "Tempest Dante I/O device client"; } }

        public override bool MeteringIsEnabled
        {
            get
            {
                // The configuration switch overrides the base value, so both must be true.
                if (!PRIRORA.TempestDante.IODevice.EnvironmentConfigurationSpecifier.Instance.MeteringIsEnabled)
                    return false;

                return base.MeteringIsEnabled;
            }
        }

        public override PRIRORA.TempestDante.NodeFilterSpecification NodeFilters { get { return nodeFilters; } }

        protected override PRIRORA.TempestDante.IHandlesNetworkActivity NetworkActivityHandler { get { return networkActivityHandler; } }

        protected override void HandleConMonClientChanged()
        {
            base.HandleConMonClientChanged();

            // Users get the client before ClientAvailable fires, so handlers can rely on them
            // already holding it.
            foreach (var discoverable in components)
                discoverable.SetConMonClient(ConMonClient);

            // Subscribers are notified only when a usable client exists, not when it is cleared.
            if (ConMonClient != null)
                RaiseClientAvailable();
        }

        #region IProvidesConMonClient Members

        Client IProvidesConMonClient.Client { get { return ConMonClient; } }

        public event EventHandler ClientAvailable
        {
            // Lock-free subscribe: combine with the delegate last seen, and store the result only
            // if the field still holds that delegate. Otherwise retry with the value another
            // thread wrote.
            add
            {
                var oldHandler = clientAvailableHandler;
                EventHandler assumedHandler;

                do
                {
                    assumedHandler = oldHandler;
                    var newHandler = (EventHandler) Delegate.Combine(assumedHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref clientAvailableHandler, newHandler, assumedHandler);
                } while (oldHandler != assumedHandler);
            }

            // Same compare-and-swap retry loop as add, using Delegate.Remove.
            remove
            {
                var oldHandler = clientAvailableHandler;
                EventHandler assumedHandler;

                do
                {
                    assumedHandler = oldHandler;
                    var newHandler = (EventHandler) Delegate.Remove(assumedHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref clientAvailableHandler, newHandler, assumedHandler);
                } while (oldHandler != assumedHandler);
            }
        }

        private void RaiseClientAvailable()
        {
            // Copied to a local so a concurrent unsubscribe cannot null the field between the
            // check and the call.
            var handler = clientAvailableHandler;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        bool IProvidesConMonClient.ClientIsAvailable { get { return ClientIsAvailable; } }

        #endregion
    }
}
