/*
 * Wraps a native routing devices collection opened in a DAPI environment and ties its lifetime to
 * the managed object. Construction creates the collection, caps outstanding requests and registers
 * the handle in the shared registry. It then installs the device-changed and response callbacks.
 * Dispose deregisters and deletes the collection under a lock, then zeroes the handle, after which
 * PendingRequestCount reports the object as invalidated. Domain change events come in through
 * HandleEvent and reach subclasses as overridable hooks.
 */
using System;
using System.Diagnostics;

using DanteFacade;



namespace DanteFacade.Routing
{
    /// <summary>Represents a Dante routing domain</summary>
    public abstract class Devices : IDisposable
    {
        /// <summary>A description of the version of Dante's routing library built against by this library.</summary>        
        public static Version RoutingVersion = new Version(4, 0, 0);

        /// <summary>
        /// The registry of live Devices keyed by native handle is shared by every instance.
        /// </summary>
        internal static DeviceRegistry Instances = new DeviceRegistry();

        /// <summary>
        /// Static and set through SetTrace. Dispose and PendingRequestCount trace errors through
        /// it, so it must be set before either can report a failure.
        /// </summary>
        static TraceSource s_traceSource;
        IntPtr m_handle = IntPtr.Zero;
        /// <summary>
        /// Serializes reading m_handle against Dispose deleting and clearing it.
        /// </summary>
        object m_handleLock = new object();

        /// <summary>
        /// Opens the routing devices collection of the DAPI environment, with at most
        /// <paramref name="requestLimit"/> native requests outstanding at once.
        /// </summary>
        protected unsafe Devices(DapiEnvironment dapiEnvironment, uint requestLimit)
        {
            dr_devices* pDevices = null;
            uint result = NativeMethods.dr_devices_new_dapi((dapi*)dapiEnvironment.Id.ToPointer(), &pDevices);
            // A non-zero result is an error code. Its message text goes into the exception, and
            // nothing is registered.
            if (result != 0)
            {
                throw new InvalidOperationException("dr_devices_new_dapi failed: " + new string(NativeMethods.aud_error_message(result, null)));
            }
            NativeMethods.dr_devices_set_request_limit(pDevices, requestLimit);
            m_handle = new IntPtr(pDevices);
            // Registration comes before the callbacks are installed, so a callback that fires
            // afterwards can find this instance by its handle.
            Instances.Register(m_handle, this);
            NativeMethods.dr_devices_set_device_changed_callback(pDevices, &Module1.OnRoutingDeviceChanged);
            NativeMethods.dr_devices_set_device_response_callback(pDevices, &Module1.OnRoutingDeviceResponse);
            DapiEnvironment = dapiEnvironment;
        }

        /// <summary>The DAPI environment the domain was opened in.</summary>
        internal DapiEnvironment DapiEnvironment { get; }

        /// <summary>
        /// Releases the resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free other state (managed objects).
                DeviceRegistry instances = DanteFacade.Routing.Devices.Instances;

                unsafe
                {
                    dr_devices* pDevices2;
                    lock (m_handleLock)
                    {
                        pDevices2 = (dr_devices*)m_handle.ToPointer();
                        // A zero handle means the object was already disposed, so a repeated
                        // Dispose returns here without touching native state.
                        if (pDevices2 == null) return;
                        // Deregistered before deletion, so registry lookups stop returning this
                        // object before its native memory is freed.
                        instances.Deregister(m_handle);

                        UInt32 result3 = NativeMethods.dr_devices_delete(pDevices2);
                        if (result3 != 0)
                        {
                            s_traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to delete devices structure.");
                        }

                        // The handle is cleared even when deletion reports failure, which still
                        // marks the object as invalidated.
                        m_handle = IntPtr.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// Releases the resources used by this <see cref="Devices"/> instance managed by this class.
        /// </summary>
        /// <seealso cref="System.IDisposable.Dispose"/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal unsafe dr_devices* GetDevicesHandle()
        {
            return (dr_devices*)m_handle.ToPointer();
        }

        static protected void SetTrace(TraceSource traceSource)
        {
            s_traceSource = traceSource;
        }

        unsafe protected UInt32 PendingRequestCount
        {
            get
            {
                dr_devices* pDevices;

                lock (m_handleLock)
                {
                    pDevices = (dr_devices*)m_handle.ToPointer();

                    // After Dispose this traces an error and reports zero pending requests instead
                    // of calling into freed memory.
                    if (pDevices == null)
                    {
                        s_traceSource.TraceEvent(TraceEventType.Error, 0, "PendingRequestCount::get failed: Devices object has been invalidated");
                        return 0;
                    }

                    return NativeMethods.dr_devices_num_requests_pending(pDevices);
                }
            }
        }

        protected virtual void OnDomainChanging()
        {

        }

        protected virtual void OnDomainChanged()
        {

        }

        internal void HandleEvent(dr_devices_event_type eventType)
        {
            // Only the domain-changing and domain-changed events are acted on, and any other event
            // type is ignored.
            switch (eventType)
            {
                case dr_devices_event_type.DR_DEVICES_EVENT_DOMAIN_CHANGING:
                    OnDomainChanging();
                    break;
                case dr_devices_event_type.DR_DEVICES_EVENT_DOMAIN_CHANGED:
                    OnDomainChanged();
                    break;
            }
        }
    }
}
