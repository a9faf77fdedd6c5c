/*
 * Creates device drivers on one host and attaches them, reusing the device already at the
 * requested index when its runtime type matches. The settings overload looks up a factory and
 * device type by classification and delegates to the index-based overload. It then applies the
 * settings to the result. The generic overload delegates the same way and casts. The index-based
 * overload chooses between reusing, refusing and building. Building goes through CreateDevice,
 * which turns factory exceptions into null, and AttachDevice, which disposes the device if the
 * host refuses it. A null return at any stage means no device.
 */
using System;
using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;


namespace PRIRORA.IODevice
{
    /// <summary>
    /// A builder for devices and processors.
    /// </summary>
    /// <remarks>
    /// Takes a <see cref="IHostsDevices"/> in construction, and builds devices using the specified <see cref="IHostsDevices"/> on that host.
    /// </remarks>
    public class DeviceBuilder : IDisposable
    {
        #region Fields

        /// <summary>
        /// Host that devices are looked up on, created for and attached to; set once in the
        /// constructor and asserted non-null there.
        /// </summary>
        private readonly IHostsDevices _devicesHost;
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("IODevice.DeviceBuilder", SourceLevels.Information);

        #endregion

        #region Construction

        public DeviceBuilder(IHostsDevices devicesHost)
        {
            PriroraAssert.Assert(devicesHost != null);
            _devicesHost = devicesHost;
        }

        #endregion

        #region Properties

        public IHostsDevices DevicesHost
        {
            get { return _devicesHost; }
        }

        #endregion

        #region Configuration

        public DeviceDriverBase GetOrBuildDevice(DeviceSettings deviceSettings, DeviceFactoryRegistry deviceFactoryRegistry, DeviceOrigin origin)
        {
            PriroraAssert.Assert(deviceFactoryRegistry != null);

            // A missing index defaults to 0, so settings without an index target index 0 on the
            // host.
            var indexOnHost = deviceSettings.Index ?? 0;
            // The registry yields the factory as Item1 and the device type as Item2; a null pair
            // means the classification is unknown, which is logged and thrown as an argument error
            // instead of returning null.
            var factoryWithDeviceType = deviceFactoryRegistry.GetFactoryAndDeviceType(deviceSettings.Classification);
            if (factoryWithDeviceType == null)
            {
                var error = string.Format("No factory associated with classification \"{0}\"", deviceSettings.Classification);
                Trace.TraceEvent(TraceEventType.Error, 0, error);
                throw new ArgumentException(error, "deviceSettings");
            }

            var result = GetOrBuildDevice(indexOnHost, factoryWithDeviceType.Item1, factoryWithDeviceType.Item2, origin);
            if (result == null)
                return null;

            // Settings are applied whether the device was reused or newly built, so a reused
            // device also picks up the new settings.
            result.ApplySettings(0, deviceSettings);
            return result;
        }

        /// <summary>
        /// Delegates with typeof(TDevice) as the requested type; since reuse needs an exact runtime
        /// type match and new devices come from the factory, a non-null result is expected to cast
        /// to TDevice, which the assert checks.
        /// </summary>
        public TDevice GetOrBuildDevice<TDevice> (ICreatesDeviceDrivers factory, int indexOnHost, DeviceOrigin origin)
            where TDevice : DeviceDriverBase
        {
            var result = GetOrBuildDevice(indexOnHost, factory, typeof(TDevice), origin);
            if (result == null)
                return default(TDevice);

            var device = result as TDevice;
            PriroraAssert.Assert(device != null);
            return device;
        }

        public DeviceDriverBase GetOrBuildDevice(int indexOnHost, ICreatesDeviceDrivers factory, Type deviceType, DeviceOrigin origin)
        {
            PriroraAssert.Assert(factory != null, "factory != null");
            PriroraAssert.Assert(deviceType != null, "deviceType != null");

            // A null here means the index is free and the device is built without any conflict
            // handling.
            var existingDevice = DevicesHost.GetDeviceAtIndex(indexOnHost);

            if (existingDevice != null)
            {
                // Exact type equality is required, so an existing device of a base or derived type
                // counts as a conflict, not a match.
                if (existingDevice.GetType() == deviceType)
                {
                    // Nothing to do.
                    return existingDevice;
                }

                // A forced request is refused, returning null, only when the existing device was
                // auto-detected and its network host is online; otherwise the code falls through
                // and builds.
                if (existingDevice.WasAutoDetected && origin == DeviceOrigin.Forced)
                {
                    var host = existingDevice.NetHost;
                    if (host != null && host.NetStatus == NetworkStatus.Online)
                    {
                        Trace.TraceEvent(TraceEventType.Warning, 0, "{0} Not forcing device of type \"{1}\" due to conflict with \"{2}\"", this, deviceType, existingDevice);
                        return null;
                    }
                }

                // Every other conflict is only logged; the existing device is not removed here
                // before the new one is built and attached.
                Trace.TraceEvent(TraceEventType.Information, 0, "{0}: {1} device of type \"{2}\", conflicts with \"{3}\", but proceeding to build",
                                 this, origin, deviceType, existingDevice);
            }

            var device = CreateDevice(factory, deviceType, indexOnHost);
            if (device == null)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "{0}: {1} device of type \"{2}\" on \"{3}\" failed to be built", this, origin, deviceType, DevicesHost);
                return null;
            }

            // Only DeviceOrigin.Detected sets this flag, and it is what the forced-conflict check
            // above reads when a later forced request targets the same index.
            device.WasAutoDetected = origin == DeviceOrigin.Detected;

            return AttachDevice(device);
        }

        #endregion

        #region Privates

        /// <summary>
        /// Returns null both when the factory returns null and when it throws; the exception
        /// message is logged and the exception is not rethrown.
        /// </summary>
        private DeviceDriverBase CreateDevice(ICreatesDeviceDrivers factory, Type deviceType, int indexOnHost)
        {
            PriroraAssert.Assert(factory != null, "factory != null");
            PriroraAssert.Assert(deviceType != null, "deviceType != null");

            try
            {
                var device = factory.CreateDeviceDriver(deviceType, DevicesHost, indexOnHost);
                if (device == null)
                {
                    Trace.TraceEvent(TraceEventType.Warning, 0, string.Format("\"{0}\" failed to build a device at \"{1}\"", factory, DevicesHost));
                }
                return device;
            }
            catch (Exception e)
            {
                var exceptionMessage = string.Format("Failed to build I/O device of type \"{0}\" at {1}.{2} because: {3}", deviceType, DevicesHost, indexOnHost, e.Message);
                Trace.TraceEvent(TraceEventType.Error, 0, "{0} {1}", this, exceptionMessage);
                return null;
            }
        }

        /// <summary>
        /// Returns the same device on success; if the host refuses it, the device is disposed
        /// before null is returned, so callers never receive a built but unattached driver.
        /// </summary>
        private DeviceDriverBase AttachDevice(DeviceDriverBase device)
        {
            PriroraAssert.Assert(device != null);
            if (DevicesHost.AttachDevice(device))
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Successfully attached \"{0}\".", device));
                return device;
            }
            var exceptionMessage = string.Format("Failed to attach \"{0}\" to \"{1}\".", device, DevicesHost);
            Trace.TraceEvent(TraceEventType.Error, 0, "{0} {1}", this, exceptionMessage);

            device.Dispose();
            return null;
        }

        #endregion

        public override string ToString()
        {
            return string.Format("DeviceBuilder @ {0}", DevicesHost);
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Holds nothing to release; the body is empty and subclasses can override it for their own
        /// resources.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedObjects)
        {
        }

        #endregion
    }
}
