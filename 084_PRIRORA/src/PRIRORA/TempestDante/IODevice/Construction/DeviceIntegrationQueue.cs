using System;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Construction
{
	/// <summary>
	/// Provides a singleton that manages a queue that constructs and updates Dante
	/// IO device drivers.
	/// </summary>
	public sealed class DeviceIntegrationQueue
	{
		#region Singleton
		/// <summary>
		/// ExecutionAndPublication creates exactly one queue, even when the first accesses race.
		/// </summary>
		private static readonly Lazy<DeviceIntegrationQueue> instance = new Lazy<DeviceIntegrationQueue> (() => new DeviceIntegrationQueue (), LazyThreadSafetyMode.ExecutionAndPublication);
		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource ("TempestDante.IODevice.Construction.DeviceUpdateAndConstructionQueue");
		/// <summary>
		/// Singleton instance access.
		/// </summary>
		public static DeviceIntegrationQueue Instance
		{
			get { return instance.Value; }
		}
		#endregion
		#region Non-public construction
		private DeviceIntegrationQueue ()
		{
		}
		#endregion

		private readonly PcActionQueue queue = new PcActionQueue ("TempestDante.IODevice.Construction.DeviceUpdateAndConstructionQueue", traceSource, ThreadPriority.Normal);

		/// <summary>
		/// Enqueues the given action.
		/// </summary>
		public void EnqueueAction (Action action)
		{
			// Actions are handed to a single producer-consumer queue, so construction and update
			// work is serialised in enqueue order.
			queue.EnqueueTask (action);
		}
	}
}
