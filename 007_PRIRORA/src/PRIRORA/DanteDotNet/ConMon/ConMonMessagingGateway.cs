/*
 * Builds and removes ConMonDevice objects and keeps the process-wide DeviceRegistry in step with
 * them. The non-generic base declares the build and remove operations and two empty hooks. The
 * generic subclass implements them: it creates one device controller per Client on demand and
 * passes it to a subclass factory that makes the device. BuildOnlineDevice and BuildOfflineDevice
 * both go through BuildDevice, which applies the id, if there is one, before registering. Removal
 * deregisters under m_lock, then runs HandleDeviceDestroyed and tracing outside it.
 */
namespace PRIRORA.DanteDotNet.ConMon
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using DanteFacade;
    using Severity;
    using UtilsLib;

    public abstract class ConMonMessagingGateway
    {
        /// <summary>
        /// One trace source is shared by every gateway instance; TraceEvent below is virtual, so a
        /// subclass can send these messages elsewhere.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ConMonMessagingGateway");

        public abstract ConMonDevice BuildOnlineDevice(DeviceId deviceId, DeviceConstructionArguments constructionArguments);

        public abstract ConMonDevice BuildOfflineDevice(DeviceConstructionArguments constructionArguments);

        public abstract bool RemoveDevice(DeviceId deviceId);

        public abstract bool RemoveDevice(ConMonDevice conMonDevice);

        protected virtual void TraceEvent(TraceEventType eventType, string message) => traceSource.TraceEvent(eventType, message);

        /// <summary>
        /// Empty hook that BuildDevice calls after the device is registered, while m_lock is still
        /// held.
        /// </summary>
        protected virtual void HandleDeviceBuilt(ConMonDevice conMonDevice)
        {
        }

        /// <summary>
        /// Empty hook called once for each removed device, after deregistration and outside m_lock.
        /// </summary>
        protected virtual void HandleDeviceDestroyed(ConMonDevice conMonDevice)
        {
        }
    }

    public abstract class ConMonMessagingGateway<TDeviceController> : ConMonMessagingGateway
        where TDeviceController : class
    {
        /// <summary>
        /// Serialises building and removing devices against each other.
        /// </summary>
        protected readonly object m_lock = new object();
        protected readonly Dictionary<Client, TDeviceController> m_devicesControllersByConMonClient = new Dictionary<Client, TDeviceController>();

        protected TDeviceController GetOrBuildDevicesController(Client conMonClient)
        {
            // Locks the dictionary itself rather than m_lock. BuildDevice therefore holds both,
            // always taking m_lock first and the dictionary second.
            lock (this.m_devicesControllersByConMonClient)
            {
                if (!this.m_devicesControllersByConMonClient.TryGetValue(conMonClient, out var value))
                {
                    // When every access goes through this method, the factory runs at most once
                    // per Client, and later calls with the same Client return the cached
                    // controller.
                    this.m_devicesControllersByConMonClient[conMonClient] = value = this.BuildDeviceController(conMonClient);
                }

                return value;
            }
        }

        protected ConMonDevice BuildDevice(DeviceConstructionArguments constructionArguments, DeviceId deviceId)
        {
            lock (this.m_lock)
            {
                var deviceController = this.GetOrBuildDevicesController(
                    constructionArguments.ConMonClient);

                var device = this.BuildConMonDevice(
                    constructionArguments,
                    deviceController);

                // The id must be set before RegisterDevice, because the registry reads DeviceId at
                // that moment to choose between the online groups and the offline set.
                // ApplyDeviceId raises DeviceIdChanged here, but the registry has not subscribed
                // yet, so nothing is re-registered.
                if (deviceId != null)
                {
                    device.ApplyDeviceId(deviceId);
                }

                // Registration is refused only when this same instance is already in the
                // collection its id selects; that case is reported through PriroraAssert.Fail.
                if (!DeviceRegistry.Instance.RegisterDevice(device))
                {
                    PriroraAssert.Fail($"Failed to Register ConMonDevice: {device} {deviceId}");
                }

                this.HandleDeviceBuilt(device);

                this.TraceEvent(TraceEventType.Information, $"MessagingGateway.BuildDevice({constructionArguments}): built {device} {deviceId}.");

                return device;
            }
        }

        public override bool RemoveDevice(DeviceId deviceId)
        {
            PriroraAssert.Assert(deviceId != null);

            ConMonDevice[] devices;

            lock (this.m_lock)
            {
                // Copies the devices under this id before deregistering, because the registry
                // drops the whole group. The array lets the loop below run after the lock is
                // released.
                devices = DeviceRegistry.Instance.GetDevices(deviceId)?.WhereNotNull().ToArray();

                if (devices == null || !devices.Any())
                {
                    this.TraceEvent(TraceEventType.Warning, $"PriroraConMonMessagingGateway.RemoveDevice({deviceId}): failed to find RedNet ConMon device.");
                    return false;
                }

                // Removes every device under the id in one call and unhooks their DeviceIdChanged
                // handlers.
                if (!DeviceRegistry.Instance.DeregisterAllOnlineDevicesWithId(deviceId))
                {
                    PriroraAssert.Fail($"Failed to Deregister device: {deviceId}");
                }
            }

            // Hooks and tracing for each removed device run after m_lock is released.
            foreach (var conMonDevice in devices)
            {
                this.HandleDeviceDestroyed(conMonDevice);

                this.TraceEvent(TraceEventType.Information, $"MessagingGateway.RemoveDevice({deviceId}): removed {conMonDevice}.");
            }

            return true;
        }

        public override bool RemoveDevice(ConMonDevice conMonDevice)
        {
            PriroraAssert.Assert(conMonDevice != null);

            lock (this.m_lock)
            {
                // The registry also finds a device whose id changed after it was registered; a
                // device missing from the registry is reported through PriroraAssert.Fail.
                if (!DeviceRegistry.Instance.DeregisterDevice(conMonDevice))
                {
                    PriroraAssert.Fail($"Failed to Deregister device: {conMonDevice}");
                }
            }

            this.HandleDeviceDestroyed(conMonDevice);

            this.TraceEvent(TraceEventType.Information, $"MessagingGateway.RemoveDevice({conMonDevice}): removed {conMonDevice}.");

            return true;
        }

        public override ConMonDevice BuildOnlineDevice(DeviceId deviceId, DeviceConstructionArguments constructionArguments)
        {
            PriroraAssert.Assert(deviceId != null);
            PriroraAssert.Assert(constructionArguments != null);

            // The id is applied before registration, so the device is filed in the registry's
            // group for that id.
            var conMonDevice = this.BuildDevice(constructionArguments, deviceId);
            PriroraAssert.Assert(conMonDevice != null);

            return conMonDevice;
        }

        public override ConMonDevice BuildOfflineDevice(DeviceConstructionArguments constructionArguments)
        {
            PriroraAssert.Assert(constructionArguments != null);

            // A null id files the device in the registry's offline set. A later ApplyDeviceId with
            // a real id moves it to that id's group through the registry's event handler.
            var conMonDevice = this.BuildDevice(constructionArguments, null);
            PriroraAssert.Assert(conMonDevice != null);

            return conMonDevice;
        }

        /// <summary>
        /// Reached only from GetOrBuildDevicesController, so it runs at most once per Client.
        /// </summary>
        protected abstract TDeviceController BuildDeviceController(Client conMonClient);
        protected abstract ConMonDevice BuildConMonDevice(DeviceConstructionArguments constructionArguments, TDeviceController deviceController);
    }
}
