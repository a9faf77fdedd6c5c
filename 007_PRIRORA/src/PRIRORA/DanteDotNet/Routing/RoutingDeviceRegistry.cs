/*
 * A process-wide, lazily created registry that maps integer IDs to discovered devices and guards
 * the map with a ReaderWriterLockSlim. Lookups take the read lock, while Register and Deregister
 * take the write lock. Each of those raises its event with the affected device only after the lock
 * is released, and only when the map actually changed. Event subscriptions are kept in plain
 * delegate fields and updated with compare-exchange loops instead of a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DanteFacade.Routing;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// A registry of device discovered on the network.
    /// </summary>
    public sealed class RoutingDeviceRegistry
    {
        /// <summary>
        /// Lazy's default mode runs the private constructor at most once, even when several threads
        /// read Instance at the same moment.
        /// </summary>
        private readonly static Lazy<RoutingDeviceRegistry> RoutingDeviceRegistryInstance = new Lazy<RoutingDeviceRegistry>(() => new RoutingDeviceRegistry());

        /// <summary>
        /// Default lock settings forbid recursion, so code holding the write lock must not try to
        /// take the read lock.
        /// </summary>
        private readonly ReaderWriterLockSlim ReaderWriterLockSlim = new ReaderWriterLockSlim();
        private readonly Dictionary<int, RoutingDevice> routingDevices = new Dictionary<int, RoutingDevice>();
        private EventHandler<RoutingDeviceEventArgs> _deviceRegistered;

        private EventHandler<RoutingDeviceEventArgs> _deviceDeregistered;

        private RoutingDeviceRegistry() { }

        /// <summary>
        /// Gets the instance of the RoutingDeviceRegistry.
        /// </summary>
        public static RoutingDeviceRegistry Instance => RoutingDeviceRegistryInstance.Value;
               

        /// <summary>
        /// Gets a shallow copy of the discovered devices mapped to their IDs.
        /// </summary>
        public Dictionary<int, RoutingDevice> DevicesById
        {
            get
            {
                ReaderWriterLockSlim.EnterReadLock();
                try
                {
                    // The copy is shallow: the dictionary is new, but the device objects are the
                    // same instances, and later registrations do not appear in it.
                    return new Dictionary<int, RoutingDevice>(routingDevices);
                }
                finally
                {
                    ReaderWriterLockSlim.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Registers a device to the registry.
        /// </summary>
        /// <param name="id">ID of the device.</param>
        /// <param name="routingDevice">The device.</param>
        /// <returns>If registration was successful.</returns>
        public bool Register(int id, RoutingDevice routingDevice)
        {
            ReaderWriterLockSlim.EnterWriteLock();
            try
            {
                // A duplicate ID is rejected and keeps the existing device, and no event is
                // raised.
                if (routingDevices.ContainsKey(id))
                {
                    return false;
                }

                routingDevices[id] = routingDevice;
            }
            finally
            {
                ReaderWriterLockSlim.ExitWriteLock();
            }

            // The event is raised outside the lock, so handlers can call back into the registry
            // without a LockRecursionException.
            PublishEvent(new RoutingDeviceEventArgs(routingDevice));

            return true;
        }

        /// <summary>
        /// Deregisters a device from the registry.
        /// </summary>
        /// <param name="id">ID of the device.</param>
        /// <returns>If deregistration was successful.</returns>
        public bool Deregister(int id)
        {
            RoutingDevice routingDevice;
            ReaderWriterLockSlim.EnterWriteLock();
            try
            {
                // An unknown ID returns false and raises no event.
                if (!routingDevices.TryGetValue(id, out routingDevice))
                {
                    return false;
                }

                routingDevices.Remove(id);
            }
            finally
            {
                ReaderWriterLockSlim.ExitWriteLock();
            }

            OnDevicDeregistered(new RoutingDeviceEventArgs(routingDevice));

            return true;
        }

        /// <summary>
        /// Gets the device by device ID.
        /// </summary>
        /// <param name="id">ID of the device</param>
        /// <returns>The device or null if not present.</returns>
        public RoutingDevice GetDeviceById(int id)
        {
            ReaderWriterLockSlim.EnterReadLock();
            try
            {
                RoutingDevice routingDevice;
                return routingDevices.TryGetValue(id, out routingDevice) ? routingDevice : null;
            }
            finally
            {
                ReaderWriterLockSlim.ExitReadLock();
            }
        }

        /// <summary>
        /// Gets the device by the device's provisional name.
        /// </summary>
        /// <param name="name">The provisional name</param>
        /// <returns>The device or null if not present.</returns>
        public RoutingDevice GetDeviceByProvisionalName(string name)
        {
            ReaderWriterLockSlim.EnterReadLock();
            try
            {
                // If several devices share a provisional name, whichever one dictionary
                // enumeration reaches first is returned. The comparison is string equality, so
                // case matters, and the result is null when nothing matches.
                return routingDevices.Values.FirstOrDefault(device => device.Names.ProvisionalName == name);
            }
            finally
            {
                ReaderWriterLockSlim.ExitReadLock();
            }
        }

        /// <summary>
        /// Event for device registration.
        /// </summary>
        public event EventHandler<RoutingDeviceEventArgs> RegisteredDevice
        {
            add
            {
                // The loop reads the current handler list, builds a combined list, and stores it
                // only if the field still holds what was read. If another thread changed the field
                // in between, CompareExchange returns that newer value and the loop combines again
                // from it.
                EventHandler<RoutingDeviceEventArgs> existingHandlerObject = _deviceRegistered;
                EventHandler<RoutingDeviceEventArgs> nextRegisteredDevice;
                do
                {
                    nextRegisteredDevice = existingHandlerObject;
                    EventHandler<RoutingDeviceEventArgs> comparedHandler = (EventHandler<RoutingDeviceEventArgs>)Delegate.Combine(nextRegisteredDevice, value);
                    existingHandlerObject = Interlocked.CompareExchange(ref _deviceRegistered, comparedHandler, nextRegisteredDevice);
                }
                while (existingHandlerObject != nextRegisteredDevice);
            }
            remove
            {
                EventHandler<RoutingDeviceEventArgs> existingHandlerObject = _deviceRegistered;
                EventHandler<RoutingDeviceEventArgs> nextRegisteredDevice;
                do
                {
                    nextRegisteredDevice = existingHandlerObject;
                    // Delegate.Remove takes out the last matching entry, and it returns the list
                    // unchanged if the handler was never added.
                    EventHandler<RoutingDeviceEventArgs> comparedHandler = (EventHandler<RoutingDeviceEventArgs>)Delegate.Remove(nextRegisteredDevice, value);
                    existingHandlerObject = Interlocked.CompareExchange(ref _deviceRegistered, comparedHandler, nextRegisteredDevice);
                }
                while (existingHandlerObject != nextRegisteredDevice);
            }
        }

        /// <summary>
        /// The null-conditional call reads the field once, so a concurrent removal of the last
        /// handler cannot cause a NullReferenceException here.
        /// </summary>
        private void PublishEvent(RoutingDeviceEventArgs args) => _deviceRegistered?.Invoke(this, args);


        /// <summary>
        /// Event for device deregistration.
        /// </summary>
        public event EventHandler<RoutingDeviceEventArgs> DeregisteredDevice
        {
            add
            {
                // This uses the same compare-and-retry pattern as RegisteredDevice, applied to the
                // deregistration field.
                EventHandler<RoutingDeviceEventArgs> existingHandlerObject = _deviceDeregistered;
                EventHandler<RoutingDeviceEventArgs> nextDeviceDeregistered;
                do
                {
                    nextDeviceDeregistered = existingHandlerObject;
                    EventHandler<RoutingDeviceEventArgs> comparedHandler = (EventHandler<RoutingDeviceEventArgs>)Delegate.Combine(nextDeviceDeregistered, value);
                    existingHandlerObject = Interlocked.CompareExchange(ref _deviceDeregistered, comparedHandler, nextDeviceDeregistered);
                }
                while (existingHandlerObject != nextDeviceDeregistered);
            }
            remove
            {
                EventHandler<RoutingDeviceEventArgs> existingHandlerObject = _deviceDeregistered;
                EventHandler<RoutingDeviceEventArgs> nextDeviceDeregistered;
                do
                {
                    nextDeviceDeregistered = existingHandlerObject;
                    EventHandler<RoutingDeviceEventArgs> comparedHandler = (EventHandler<RoutingDeviceEventArgs>)Delegate.Remove(nextDeviceDeregistered, value);
                    existingHandlerObject = Interlocked.CompareExchange(ref _deviceDeregistered, comparedHandler, nextDeviceDeregistered);
                }
                while (existingHandlerObject != nextDeviceDeregistered);
            }
        }

        /// <summary>
        /// Handlers receive the device that was removed, which is no longer in the registry by the
        /// time they run.
        /// </summary>
        private void OnDevicDeregistered(RoutingDeviceEventArgs args) => _deviceDeregistered?.Invoke(this, args);
    }
}
