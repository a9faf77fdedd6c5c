using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using System.Management; // To get USB Notification events using WMI.

namespace PRIRORA.UtilsLib.Platform
{
   /// <summary>
   /// Call AddUSBHandler method and pass your USB Eventhandler method as a parameter.
   /// This class is used to register and unregister for USB notifications using WMI.
   /// </summary>
   public class UsbEventHandler : Singleton<UsbEventHandler>
   {
      #region Public Member Functions

      public delegate void UsbHandler(object sender, System.Management.EventArrivedEventArgs e);
      public enum eEventType
      {
         Attach,
         Detach,
         Unknown,
      }

      public void AddUSBHandler(UsbHandler handle)
      {
         PriroraAssert.Assert(handle != null);

         // Attach attach event and detach events to the "UsbControllerDevice" query
         var eventWatchers = new EventWatcherPair(CreateAttachEvent(handle), CreateDetachEvent(handle));
         // Dictionary.Add throws if the same handler is added twice, after both watchers have
         // already been started.
         m_HandlerToEvents.Add(handle, eventWatchers);
      }

      public void RemoveUSBHandler(UsbHandler handle)
      {
         PriroraAssert.Assert(handle != null);

         if (m_HandlerToEvents.ContainsKey(handle))
         {
            var eventWatchers = m_HandlerToEvents[handle];
            // A null watcher, left by a failed create, is skipped so the entry is still
            // removed.
            eventWatchers.AttEventWatcher?.Stop();
            eventWatchers.DetEventWatcher?.Stop();
            m_HandlerToEvents.Remove(handle);
         }
      }

      public string GetDeviceId(EventArrivedEventArgs e)
      {
         PriroraAssert.Assert(e != null);

         // NOTE: this function returns the Device ID, i.e. the USB's PNPDeviceID.
         const string DiscoveredDeviceKey = "Dependent";
         const string DeviceIdIndicator = "DeviceID=";

         // Returns null when the event carries no TargetInstance object. Callers must handle both
         // null and the "Not found" text.
         var targetInstanceWmiObject = e.NewEvent.Properties["TargetInstance"].Value as ManagementBaseObject;
         if (targetInstanceWmiObject == null) return null;

         // "Dependent" holds a WMI object path ending in DeviceID="…". Everything after
         // "DeviceID=" is taken and quotes are trimmed from both ends.
         string deviceIdString = targetInstanceWmiObject.Properties[DiscoveredDeviceKey].Value.ToString();

         var indexOfTheWordDeviceId = deviceIdString.IndexOf(DeviceIdIndicator, StringComparison.Ordinal);
         if (indexOfTheWordDeviceId < 0)
         {
            sm_Trace.TraceEvent(TraceEventType.Error, 0, $"Failed to get USB Device ID");
            return "Not found";
         }

         var startIndex = indexOfTheWordDeviceId + DeviceIdIndicator.Length;
         // Example: a path ending DeviceID="USB\\VID_1234&PID_ABCD\\X" yields
         // USB\\VID_1234&PID_ABCD\\X. The doubled backslashes stay escaped.
         var deviceId   = deviceIdString.Substring(startIndex).Trim(new []{'"'});

         return deviceId;
      }
      public void GetVidPid(EventArrivedEventArgs e, out int vid, out int pid)
      {
         PriroraAssert.Assert(e != null);

         const string VendorIdIndicator = "VID_";
         const string ProductIdIndicator = "PID_";
         // A null result throws inside the try, and any parse failure also ends with vid and pid
         // set to 0.
         var strPnpDeviceId = GetDeviceId(e);
         try
         {
            var indexOfVendorId  = strPnpDeviceId.IndexOf(VendorIdIndicator, StringComparison.Ordinal);
            var indexOfProductId = strPnpDeviceId.IndexOf(ProductIdIndicator, StringComparison.Ordinal);
            if ((indexOfVendorId < 0) || (indexOfProductId < 0))
            {
               Debug.Assert(false, $"Error: PNPDeviceId text missing VID_ or PID_ tags: '{strPnpDeviceId}'");
               vid = pid = 0;
               return;
            }
            // The four characters after each tag are read as hex. Example: VID_1234 gives 0x1234,
            // which is 4660.
            vid = int.Parse(strPnpDeviceId.Substring(indexOfVendorId + VendorIdIndicator.Length, 4), NumberStyles.HexNumber);
            pid = int.Parse(strPnpDeviceId.Substring(indexOfProductId + ProductIdIndicator.Length, 4), NumberStyles.HexNumber);
         }
         catch (Exception)
         {
            Debug.Assert(false, $"Error: PNPDeviceId text missing VID_ or PID_ tags: '{strPnpDeviceId}'");
            vid = pid = 0;
         }
      }
      public eEventType GetEventType(EventArrivedEventArgs e)
      {
         PriroraAssert.Assert(e != null);

         // Tells the two watcher kinds apart by the WMI event class name.
         switch (e.NewEvent.SystemProperties["__CLASS"].Value.ToString())
         {
            case AttachEvent:
               return eEventType.Attach;
            case DetachEvent:
               return eEventType.Detach;
            default:
               return eEventType.Unknown;
         }
      }
      #endregion

      #region Fields

      private const string AttachEvent = "__InstanceCreationEvent";
      private const string DetachEvent = "__InstanceDeletionEvent";
      private const string WmiScope = @"root\CIMV2";
      /// <summary>
      /// WMI class names are case-insensitive, so the mixed casing still matches
      /// Win32_USBControllerDevice.
      /// </summary>
      private const string WmiUsbControllerDeviceInstance = "TargetInstance ISA 'Win32_USBControllerdevice'";

      private readonly Dictionary<UsbHandler, EventWatcherPair> m_HandlerToEvents = new Dictionary<UsbHandler, EventWatcherPair>();

      private class EventWatcherPair
      {
         readonly              ManagementEventWatcher m_AttEventWatcher;
         readonly              ManagementEventWatcher m_DetEventWatcher;
         public EventWatcherPair(ManagementEventWatcher attEventWatcher, ManagementEventWatcher detEventWatcher)
         {
            this.m_DetEventWatcher = detEventWatcher;
            this.m_AttEventWatcher = attEventWatcher;
         }
         public ManagementEventWatcher AttEventWatcher
         {
            get { return m_AttEventWatcher; }
         }
         public ManagementEventWatcher DetEventWatcher
         {
            get { return m_DetEventWatcher; }
         }
      }
      #endregion

      #region Construction

      public UsbEventHandler() { }

      #endregion

      private static readonly TraceSource sm_Trace = new TraceSource("UsbEventHandler");

      

      private static ManagementEventWatcher CreateAttachEvent(UsbHandler handler)
      {
         ManagementEventWatcher watcher = null;
         try
         {
            // set up for the Win32_USBControllerdevice query
            // create our ManagementScope
            var scope = new ManagementScope(WmiScope);
            // Enables privileges on the WMI connection, which some queries and events require.
            scope.Options.EnablePrivileges = true;

            // create EventQuery which will query for device creation events
            // Created a watcher for the Event and attached it to the scope and query
            var query = new WqlEventQuery();
            query.EventClassName = AttachEvent;
            // WITHIN 3 makes WMI poll every 3 seconds, so a plug or unplug can be reported up to
            // about that late.
            query.WithinInterval = new TimeSpan(0, 0, 3);
            query.Condition = WmiUsbControllerDeviceInstance;

            watcher = new ManagementEventWatcher(scope, query);

            //Attached our event handler to the watcher
            watcher.EventArrived += new EventArrivedEventHandler(handler);
            // Start watching for events
            watcher.Start();

         }
         catch (Exception e)
         {
            sm_Trace.TraceEvent(TraceEventType.Error, 0, "Exception: {0}", e.Message);
            // Stop if any errors
            if (watcher != null)
               watcher.Stop();
         }
         return watcher;
      }

      private static ManagementEventWatcher CreateDetachEvent(UsbHandler handler)
      {
         ManagementEventWatcher watcher = null;

         try
         {
            // set up for the Win32_USBControllerdevice query
            // create our ManagementScope
            var scope = new ManagementScope(WmiScope);

            scope.Options.EnablePrivileges = true;

            // create EventQuery which will query for device deletion events
            // Created a watcher for the Event and attached it to the scope and query
            var query = new WqlEventQuery();
            query.EventClassName = DetachEvent;
            query.WithinInterval = new TimeSpan(0, 0, 3);
            query.Condition = WmiUsbControllerDeviceInstance;

            watcher = new ManagementEventWatcher(scope, query);

            //Attached our event handler to the watcher
            watcher.EventArrived += new EventArrivedEventHandler(handler);
            // Start watching for events
            watcher.Start();
         }
         catch (Exception e)
         {
            sm_Trace.TraceEvent(TraceEventType.Error, 0, "Exception: {0}", e.Message);
            // Stop if any errors
            if (watcher != null)
               watcher.Stop();
         }
         return watcher;
      }
   }
}
