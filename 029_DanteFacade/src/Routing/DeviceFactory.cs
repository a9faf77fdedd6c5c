/*
 * Wraps a native dr_devices handle together with a worker thread whose run flag is guarded by
 * m_lock. Start sets the flag and then starts the thread, and Stop clears the flag and can wait
 * for the thread to end. Dispose calls Destroy, which stops the thread and waits for it, removes
 * the handle from the static registry and then frees the native object. The static constructor
 * sets RoutingVersion to 2.6.0 and creates the registry.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace DanteFacade.Routing
{
	public partial class DeviceFactory : IDisposable
	{
		internal struct Id
		{
			private unsafe dr_devices* m_value;
			public unsafe Id(dr_devices* value)
			{
				m_value = value;
			}
			public unsafe dr_devices* Value
			{
				get
				{
					return m_value;
				}
			}
		}

		public static Version RoutingVersion;

		internal static DeviceFactoryRegistry Instances;

		private Id m_id;

		private object m_lock;

		private bool m_runThread;

		private Thread m_thread;

		private bool m_socketsChanged;

		/// <summary>
		/// A null handle marks the object as already destroyed, so repeated calls do nothing. The
		/// native object is deleted only after the thread has stopped and the handle has been
		/// deregistered.
		/// </summary>
		private unsafe void Destroy()
		{
			if (m_id.Value == null)
			{
				return;
			}
			Stop(true);
			m_thread = null;
			Instances.Deregister(m_id);
			Module1.dr_devices_delete(m_id.Value);
			m_id = new Id(null);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Start()
		{
			// The flag is tested and set inside one lock, so among concurrent callers only one
			// starts the thread and the rest get false.
			using (new Lock(m_lock))
			{
				if (m_runThread)
				{
					return false;
				}
				m_runThread = true;
			}
			try
			{
				m_thread.Start();
			}
			catch (Exception ex)
			{
				// Clearing the flag again lets a later Start retry after a failed thread start.
				using (new Lock(m_lock))
				{
					m_runThread = false;
					throw ex;
				}
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Stop([MarshalAs(UnmanagedType.U1)] bool blockUntilComplete)
		{
			// Returns false if the thread is not running, so Destroy can call this on a stopped
			// factory.
			using (new Lock(m_lock))
			{
				if (!m_runThread)
				{
					return false;
				}
				m_runThread = false;
			}
			if (blockUntilComplete)
			{
				// Waits until the worker thread has finished.
				while (m_thread.IsAlive)
				{
				}
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool CloseConnectionToDevice(Device device)
		{
			if (device == null)
			{
				throw new ArgumentNullException("device");
			}
			device.CloseConnection();
			return true;
		}

		private void ConfigureLimits()
		{
		}

		private unsafe uint PendingRequestCount
		{
			get
			{
				return Module1.dr_devices_num_requests_pending(m_id.Value);
			}
		}

		internal void HandleSocketsChanged()
		{
			// Only sets the flag here; nothing in this code resets it.
			m_socketsChanged = true;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Destroy();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		static DeviceFactory()
		{
			Version version = new Version(2, 6, 0);
			Version version2 = (RoutingVersion = version);
			Instances = new DeviceFactoryRegistry();
		}
	}
}
