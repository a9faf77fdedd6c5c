namespace PRIRORA.DanteUpdateServer.Communication
{
	using System;
	using System.Diagnostics;
	using System.Threading;
	using System.Threading.Tasks;
	using PRIRORA.Severity;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// Class for setting up a cleanup task which may be invoked repeatedly, waiting for the input task to complete before
	/// continuing with the cleanup of the configured device.
	/// </summary>
	public sealed class CleanupTaskRunner : TaskRunner<Boolean>
	{
		private readonly Task<DeviceConfiguration> continuation;

		internal CleanupTaskRunner(Task<DeviceConfiguration> continuation)
			: base("DanteUpdateServer.Communication.Cleanup")
		{
			PriroraAssert.Assert(continuation != null);
			this.continuation = continuation;
		}

		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("CleanupTaskRunner");

		protected override Boolean TaskCallback()
		{
			// Waits for the programming task to finish, polling every 100 ms; cancelling this
			// runner ends cleanup without deconfiguring.
			while (!this.continuation.IsCompleted)
			{
				// Have we been canceled?
				if (this.Cancellation.IsCancellationRequested)
				{
					return false;
				}

				// We poll the state regularly.
				Thread.Sleep(100);
			}

			if (this.continuation.Exception != null)
			{
				TraceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"Task preceding cleanup encountered an exception: {0}",
					this.continuation.Exception);
				return false;
			}

			if (this.continuation.IsCanceled)
			{
				return false;
			}

			// If it isn't canceled, it should have a result.
			DeviceConfiguration deviceConfiguration = this.continuation.Result;
			if (deviceConfiguration == null)
			{
				TraceSource.TraceEvent(
					TraceEventType.Error,
					0,
					"Cleanup failed because no device configuration could be obtained.");
				return false;
			}

			return deviceConfiguration.Deconfigure();
		}
	}
}
