/*
 * Watches for USB controller devices being attached or removed through WMI and passes each event
 * to handlers that callers register. Each registered handler gets a pair of watchers, one for
 * instance creation and one for instance deletion. Both watchers are started at once and stored in
 * a dictionary keyed by the handler, so that RemoveUSBHandler can stop them. Inside a handler,
 * GetEventType tells attach from detach using the event class, and GetDeviceId and GetVidPid pull
 * the device identity out of the event text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// The two watchers for one handler call the same delegate, so the handler must call
    /// GetEventType to know which kind of event arrived.
    /// </summary>
    public class UsbEventHandler : Singleton<UsbEventHandler>
    {
        public delegate void UsbHandler(object sender, EventArrivedEventArgs e);

        public enum eEventType
        {
            Attach,
            Detach,
            Unknown
        };

        private const string CreationEventClassName = "__InstanceCreationEvent";
        private const string DeletionEventClassName = "__InstanceDeletionEvent";
        private const string WmiScopePath = @"root\CIMV2";
        /// <summary>
        /// Both queries use this condition, so only instances of Win32_USBControllerdevice raise
        /// events.
        /// </summary>
        private const string UsbDeviceCondition = @"TargetInstance ISA 'Win32_USBControllerdevice'";

        private class EventWatcherPair
        {
            public EventWatcherPair(ManagementEventWatcher attEventWatcher, ManagementEventWatcher detEventWatcher)
            {
                DetEventWatcher = detEventWatcher;
                AttEventWatcher = attEventWatcher;
            }

            public ManagementEventWatcher AttEventWatcher { get; private set; }
            public ManagementEventWatcher DetEventWatcher { get; private set; }
        };

        /// <summary>
        /// Keyed by delegate equality. AddUSBHandler throws if the same handler is added twice,
        /// because Dictionary.Add rejects duplicate keys, and by then both new watchers have
        /// already been started.
        /// </summary>
        readonly Dictionary<UsbHandler, EventWatcherPair> _usbHandlerToEventWatcher = new Dictionary<UsbHandler, EventWatcherPair>();
        private static readonly TraceSource Log = new TraceSource("UsbEventHandler");

        public void AddUSBHandler(UsbHandler handle)
        {
            EventWatcherPair eventWatchers = new EventWatcherPair(CreateAttachEventWatcher(handle), CreateDetachEventWatcher(handle));
            _usbHandlerToEventWatcher.Add(handle, eventWatchers);
        }

        public void RemoveUSBHandler(UsbHandler handle)
        {
            // If the handler was never added, nothing happens. Either watcher may be null when its
            // creation failed, which is why both Stop calls use the null-conditional operator.
            if (_usbHandlerToEventWatcher.ContainsKey(handle))
            {
                EventWatcherPair eventWatchers = _usbHandlerToEventWatcher[handle];
                eventWatchers.AttEventWatcher?.Stop();
                eventWatchers.DetEventWatcher?.Stop();
                _usbHandlerToEventWatcher.Remove(handle);
            }
        }

        /// <summary>
        /// Returns a watcher that is already started, or null when setup fails. The error is logged
        /// and not thrown, and the handler is still recorded in the dictionary.
        /// </summary>
        static ManagementEventWatcher CreateAttachEventWatcher(UsbHandler handle)
        {
            ManagementEventWatcher watchDogDevice = null;
            try
            {
                var scope = new ManagementScope(WmiScopePath);
                scope.Options.EnablePrivileges = true;
                // WithinInterval sets the WMI polling period, so an attach can be reported up to
                // about 3 seconds after it happens.
                var attachEvent = new WqlEventQuery
                {
                    EventClassName = CreationEventClassName,
                    WithinInterval = new TimeSpan(0, 0, 3),
                    Condition = UsbDeviceCondition
                };

                watchDogDevice = new ManagementEventWatcher(scope, attachEvent);
                watchDogDevice.EventArrived += new EventArrivedEventHandler(handle);
                watchDogDevice.Start();
            }
            catch (Exception err)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Exception: {0}", err.Message);
                if (watchDogDevice != null) watchDogDevice.Stop();
            }

            return watchDogDevice;

        }

        /// <summary>
        /// This mirrors CreateAttachEventWatcher but queries the deletion event class, so it
        /// reports detach events.
        /// </summary>
        static ManagementEventWatcher CreateDetachEventWatcher(UsbHandler handle)
        {
            ManagementEventWatcher watchDogDevice = null;
            try
            {
                var scope = new ManagementScope(WmiScopePath);
                scope.Options.EnablePrivileges = true;
                var detachEvent = new WqlEventQuery
                {
                    EventClassName = DeletionEventClassName,
                    WithinInterval = new TimeSpan(0, 0, 3),
                    Condition = UsbDeviceCondition
                };

                watchDogDevice = new ManagementEventWatcher(scope, detachEvent);
                watchDogDevice.EventArrived += new EventArrivedEventHandler(handle);
                watchDogDevice.Start();
            }
            catch (Exception err)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Exception: {0}", err.Message);
                if (watchDogDevice != null) watchDogDevice.Stop();
            }

            return watchDogDevice;
        }

        /// <summary>
        /// Returns null when the event has no TargetInstance object. Returns "Not found" when the
        /// Dependent text has no "DeviceID=". Otherwise returns everything after the first
        /// "DeviceID=", with double quotes trimmed from both ends.
        /// </summary>
        public string GetDeviceId(EventArrivedEventArgs e)
        {
            ManagementBaseObject targetInstance = e.NewEvent.Properties["TargetInstance"].Value as ManagementBaseObject;
            if(targetInstance == null) return null;
            string targetStr = targetInstance.Properties["Dependent"].Value.ToString();
            int i = targetStr.IndexOf("DeviceID=", StringComparison.Ordinal);
            if (i < 0)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Failed to get USB Device ID");
                return "Not found";
            }

            return targetStr.Substring(i + "DeviceID=".Length).Trim(new[] { '\"' });
        }

        /// <summary>
        /// Reads the four characters after "VID_" and after "PID_" as hex. For example,
        /// "...VID_1234&amp;PID_ABCD..." gives vid 4660 and pid 43981. A missing marker, a null id
        /// (IndexOf then throws) or text that is not hex all give 0 for both outputs.
        /// </summary>
        public void GetVidPid(EventArrivedEventArgs e, out int vid, out int pid)
        {
            string deviceId = GetDeviceId(e);
            try
            {
                int j = deviceId.IndexOf("VID_", StringComparison.Ordinal);
                int k = deviceId.IndexOf("PID_", StringComparison.Ordinal);
                if (j < 0 || k < 0)
                {
                    vid = pid = 0;
                    return;
                }

                vid = Int32.Parse(deviceId.Substring(j + "VID_".Length, 4), System.Globalization.NumberStyles.HexNumber);
                pid = Int32.Parse(deviceId.Substring(k + "PID_".Length, 4), System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception)
            {
                vid = pid = 0;
            }
        }

        public eEventType GetEventType(EventArrivedEventArgs e)
        {
            eEventType eventType;
            // The event's own __CLASS, not the target instance's class, tells creation from
            // deletion. Any other class maps to Unknown.
            switch (e.NewEvent.SystemProperties["__CLASS"].Value.ToString())
            {
                case CreationEventClassName:
                    eventType = eEventType.Attach;
                    break;
                case DeletionEventClassName:
                    eventType = eEventType.Detach;
                    break;
                default:
                    eventType = eEventType.Unknown;
                    break;
            }

            return eventType;
        }
    }
}
