using System;
using System.Diagnostics;
using System.Threading;

namespace DanteFacade.Routing
{
	public partial class DeviceFactory
	{
		/// <summary>How long the worker sleeps between its passes, in milliseconds.</summary>
		private const int WorkerPeriodMilliseconds = 100;

		private readonly Devices m_devices;

		private readonly TraceSource m_trace;

		private int[] m_interfaceIndices;

		/// <summary>
		/// Opens a native devices handle of its own in the DAPI environment of
		/// <paramref name="devices"/>, registers it, and prepares the worker thread that
		/// <see cref="Start"/> starts.
		/// </summary>
		public unsafe DeviceFactory(Devices devices, TraceSource traceSource)
		{
			if (devices == null)
			{
				throw new ArgumentNullException("devices");
			}
			m_devices = devices;
			m_trace = traceSource ?? Device.GetTrace();
			dr_devices* handle = null;
			uint result = Module1.dr_devices_new_dapi((dapi*)devices.DapiEnvironment.Id.ToPointer(), &handle);
			if (result != (uint)Result.Success)
			{
				throw new InvalidOperationException("dr_devices_new_dapi failed: " + Module1.ResultToMessage(result));
			}
			m_id = new Id(handle);
			Instances.Register(new IntPtr(handle), this);
			m_lock = new object();
			m_thread = new Thread(Run);
			m_thread.IsBackground = true;
			m_thread.Name = "DeviceFactory";
		}

		/// <summary>
		/// The operating system interface index of each Dante network, primary first; null for the
		/// default network interface.
		/// </summary>
		public int[] InterfaceIndices
		{
			get { return m_interfaceIndices; }
			set { m_interfaceIndices = value; }
		}

		/// <summary>
		/// Told that a device has gone on or off the network: the connection to an open device that
		/// has gone off is closed.
		/// </summary>
		public void HandleDeviceStatusUpdated(string deviceName, bool isOnline)
		{
			if (isOnline)
			{
				return;
			}
			foreach (Device device in Device.GetAllOpenDevices())
			{
				if (device.DebugName == deviceName)
				{
					m_trace.TraceEvent(TraceEventType.Information, 0, "DeviceFactory: {0} is offline, closing its connection.", deviceName);
					CloseConnectionToDevice(device);
				}
			}
		}

		/// <summary>The worker: runs until <see cref="Stop"/>, noting changes of the native sockets.</summary>
		private void Run()
		{
			while (m_runThread)
			{
				if (m_socketsChanged)
				{
					m_socketsChanged = false;
					m_trace.TraceEvent(TraceEventType.Verbose, 0, "DeviceFactory: sockets changed, {0} requests pending.", PendingRequestCount);
				}
				Thread.Sleep(WorkerPeriodMilliseconds);
			}
		}
	}
}
