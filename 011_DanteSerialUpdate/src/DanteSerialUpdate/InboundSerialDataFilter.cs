using System;
using System.Collections.Generic;
using System.Diagnostics;

using DanteFacade.Browsing;

using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo.Device;
using PRIRORA.Severity;

namespace DanteSerialUpdate
{
	// NB we take the mapping of IxsaRioComponent to Device as given, because
	// of the assumption that the caller will be one SerialDataStreamComponent per
	// IxsaRio per connection. If this changes, the code should be modified to
	// support more than one use case.

	/// <summary>
	///     Publish serial data received from a specified device.
	/// </summary>
	internal static class InboundSerialDataFilter
	{
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("InboundSerialDataFilter", SourceLevels.Information);

		private static readonly object subscriptionLock = new object();

		/// <summary>
		/// Two maps kept in step as a bidirectional index; each component maps to one device and
		/// back, and both are updated together under subscriptionLock.
		/// </summary>
		private static readonly Dictionary<SerialDataStreamComponent, Device> devicesByComponent = new Dictionary<SerialDataStreamComponent, Device>();

		private static readonly Dictionary<Device, SerialDataStreamComponent> componentsByDevice = new Dictionary<Device, SerialDataStreamComponent>();

		/// <summary>
		///     Event which fires, sourcing the data value, with packets of serial data recently received from the component.
		/// </summary>
		public static event EventHandler<SerialDataEventArgs> DataReceived;

		/// <summary>
		///     If not already doing so, subscribe to data from a given Dante device.
		/// </summary>
		/// <param name="device">Device which might provide data.</param>
		/// <returns>True if subscription succeeds, false otherwise.</returns>
		public static bool Subscribe(Device device)
		{
			SerialDataStreamComponent component;
			// Resolved outside the lock; a device without a ConMon device or serial data component
			// cannot be subscribed.
			if (!TryGetSerialDataComponent(device, out component))
			{
				return false;
			}

			lock (subscriptionLock)
			{
				// Already subscribed; returns true without attaching the handler a second time, so
				// data is not published twice.
				if (devicesByComponent.ContainsKey(component))
				{
					return true;
				}

				trace.TraceEvent(TraceEventType.Information, 0, "Allow incoming serial data from Dante device \"{0}\".", device.Name);

				devicesByComponent[component] = device;
				componentsByDevice[device] = component;
				component.SerialDataReceived += OnSerialDataReceived;
			}

			return true;
		}

		/// <summary>
		///     Unsubscribe from data from a given Dante device.
		/// </summary>
		/// <param name="device">Device which was previously subscribed as a data source.</param>
		public static void Unsubscribe(Device device)
		{
			lock (subscriptionLock)
			{
				SerialDataStreamComponent component;
				if (!componentsByDevice.TryGetValue(device, out component))
				{
					return;
				}

				trace.TraceEvent(TraceEventType.Information, 0, "Block incoming serial data from Dante device \"{0}\".", device.Name);

				devicesByComponent.Remove(component);
				componentsByDevice.Remove(device);
				component.SerialDataReceived -= OnSerialDataReceived;
			}
		}

		private static bool TryGetSerialDataComponent(Device device, out SerialDataStreamComponent component)
		{
			component = null;

			var conMonDevice = SerialUpdateManager.Instance.MessagingGateway.GetDevice(device);
			if (conMonDevice == null)
			{
				return false;
			}

			var scdc = conMonDevice.ComponentLookup.GetComponent(SerialDataStreamComponent.ComponentId);
			if (scdc == null)
			{
				return false;
			}

			// If the component is not a SerialDataStreamComponent, this yields null and false is
			// returned.
			component = scdc as SerialDataStreamComponent;
			return component != null;
		}

		/// <summary>
		///     Handler invoked when received serial data arrives from hardware. Filter the incoming data packets by device
		///     source, invoking subscriber events in case of a device which is current subscribed to. Ignore events from
		///     devices which have not been subscribed.
		/// </summary>
		/// <param name="sender">Data source, the SerialDataComponent sending the incoming data.</param>
		/// <param name="eventArgs">Hardware-provided packets of data to be handled.</param>
		private static void OnSerialDataReceived(object sender, EventArgs eventArgs)
		{
			var component = (SerialDataStreamComponent) sender;

			Device device;
			lock (subscriptionLock)
			{
				// Filters out events from components that were unsubscribed while the event was in
				// flight.
				if (!devicesByComponent.TryGetValue(component, out device))
				{
					return;
				}
			}

			var data = component.LastReceivedSerialData;
			if (data == null)
			{
				return;
			}

			// Raised outside the lock so subscriber handlers cannot block other subscription
			// changes.
			OnDataReceived(new SerialDataEventArgs(device.Name, data));
		}

		private static void OnDataReceived(SerialDataEventArgs eventArgs)
		{
			DataReceived?.Invoke(null, eventArgs);
		}
	}
}
