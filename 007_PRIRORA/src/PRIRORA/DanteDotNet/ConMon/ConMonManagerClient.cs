/*
 * Wraps a ConMon manager client so that every call into the base client runs on the Dante
 * runtime's event loop thread. A caller on any other thread posts a closure to a concurrent queue
 * and blocks on an event, while the constructor registers ProcessQueuedWork and HasQueuedWork as
 * the runtime's work callbacks that drain that queue. The public properties, SetActiveInterfaces,
 * connect and disconnect all route through InvokeOnRuntime, and connect and SetActiveInterfaces
 * then poll state with sleeps. Disposal unregisters the callbacks on the event loop thread, or
 * otherwise hands the instance to the runtime's disposal queue.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using DanteFacade;
using DanteFacade.ConMon;

using PRIRORA.Severity;

namespace PRIRORA.DanteDotNet.ConMon
{
	public class ConMonManagerClient : ManagerClient
	{
		/// <summary>
		/// Upper bound on how long a caller blocks in InvokeOnRuntime for its queued closure to
		/// run.
		/// </summary>
		private const int WaitTimeoutMilliseconds = 10000;

		private readonly DanteRuntime danteRuntime;

		private static readonly SeverityTraceSource traceSource =
			new SeverityTraceSource(nameof(ConMonManagerClient), SourceLevels.Information);

		private DanteRuntime DanteRuntime => danteRuntime;
		public bool SystemOptionsValid => InvokeOnRuntime(GetSystemOptionsValid, nameof(SystemOptionsValid));
		public bool SystemStateValid => InvokeOnRuntime(GetSystemStateValid, nameof(SystemStateValid));
		public Version ManagerVersion => InvokeOnRuntime(GetManagerVersion, nameof(ManagerVersion));
		public int MaxDanteNetworks => InvokeOnRuntime(GetMaxDanteNetworks, nameof(MaxDanteNetworks));

		public List<ManagerInterface> AvailableInterfaces =>
			InvokeOnRuntime(GetAvailableInterfaces, nameof(AvailableInterfaces));

		public List<ManagerInterface> ConfiguredInterfaces => InvokeOnRuntime(GetConfiguredInterfaces, nameof(ConfiguredInterfaces));

		/// <summary>
		/// Holds closures posted from threads other than the event loop; only ProcessQueuedWork
		/// removes them, and its emptiness is what HasQueuedWork reports.
		/// </summary>
		private readonly ConcurrentQueue<System.Action> workQueue =
			new ConcurrentQueue<System.Action>();

		public ConMonManagerClient(DapiEnvironment dapiEnvironment, DanteRuntime danteRuntime, string processName) :
			base(dapiEnvironment, traceSource, processName)
		{
			this.danteRuntime = danteRuntime;


			this.DanteRuntime.RegisterWorkCallback(
				DanteRuntime.WorkCallbackId.containerHeader,
				ProcessQueuedWork);

			this.DanteRuntime.RegisterHasWorkCallback(HasQueuedWork);
		}

		public bool SetActiveInterfaces(string[] interfaceNames)
		{
			// The base call runs on the event loop; if it returns false, or times out and so reads
			// as default false, no polling happens.
			if (!InvokeOnRuntime(() => base.SetActiveInterfaces(interfaceNames), nameof(SetActiveInterfaces)))
			{
				return false;
			}

			traceSource.TraceEvent(TraceEventType.Verbose, 0, "Waiting for request to be accepted.");

			var accepted = false;
			// Up to four checks, with a one-second sleep after each miss, including the last, so
			// about 4 s of sleeping before giving up.
			for (var checkCount = 0; checkCount < 4; ++checkCount)
			{
				accepted = !InvokeOnRuntime(HasActiveRequest, nameof(HasActiveRequest));
				if (accepted)
				{
					break;
				}

				Thread.Sleep(1000);
			}

			if (!accepted)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Request was not accepted. Cancelling.");
				// A request that is still active after the checks is cancelled before false is
				// returned.
				InvokeOnRuntime(CancelActiveRequest, nameof(CancelActiveRequest));
				return false;
			}

			traceSource.TraceEvent(TraceEventType.Verbose, 0, "Waiting for configuration change.");
			var complete = false;
			// Five checks one second apart; if the change is still pending after the fifth, false
			// is returned after about 5 s of sleeping.
			for (var checkCount = 0; checkCount < 5; ++checkCount)
			{
				complete = !InvokeOnRuntime(HasPendingConfigurationChange, nameof(HasPendingConfigurationChange));
				if (complete)
				{
					break;
				}

				Thread.Sleep(1000);
			}

			return complete;
		}

		public bool ConnectToServer()
		{
			if (IsConnected)
			{
				return true;
			}

			if (!RequestConnection())
			{
				traceSource.TraceEvent(TraceEventType.Error, 0,
					"Failed to request connection of ConMon Manager client.");
				return false;
			}

			// Elapsed time is a TickCount difference, which stays correct across the counter's
			// wraparound under unchecked int arithmetic.
			var startTime = System.Environment.TickCount;

			// Polls every 100 ms and fails once more than 1000 ms have passed, so about ten polls
			// at most.
			while (!IsConnected)
			{
				Thread.Sleep(100);

				var checkTime = System.Environment.TickCount - startTime;
				if (checkTime > 1000)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0,
						"Failed to connect ConMon Manager client in {0} ms.", checkTime);
					return false;
				}
			}

			traceSource.TraceEvent(TraceEventType.Information, 0, "ConMon Manager client connected in {0} ms.",
				System.Environment.TickCount - startTime);

			return true;
		}

		private bool RequestConnection()
		{
			return InvokeOnRuntime(ClientConnect, nameof(ClientConnect));
		}

		public void DisconnectFromServer()
		{
			if (IsConnected)
			{
				InvokeOnRuntime(ClientDisconnect, nameof(ClientDisconnect));
			}
		}

		private bool HasQueuedWork()
		{
			return !workQueue.IsEmpty;
		}

		/// <summary>
		/// The time budget is checked before each action, so one long action can overrun it. True
		/// is returned even when yielding, and only the trace's C or A flag records whether the
		/// queue emptied.
		/// </summary>
		private bool ProcessQueuedWork(uint maxMilliseconds)
		{
			var stopWatch = System.Diagnostics.Stopwatch.StartNew();
			var completed = true;

			uint count = 0;
			while (HasQueuedWork())
			{
				if (stopWatch.ElapsedMilliseconds > maxMilliseconds)
				{
					completed = false;
					traceSource.TraceEvent(TraceEventType.Verbose, 0,
						"ProcessQueuedWork - yielding after {0} requests in {1} ms", count,
						stopWatch.ElapsedMilliseconds);
					break;
				}

				// Stops draining if the queue emptied between the check and the dequeue, or if the
				// item is null.
				if (!workQueue.TryDequeue(out var workAction) || workAction == null)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0,
						"Unable to dequeue work action.");
					break;
				}

				// An exception from one action is traced and the loop continues; the closures
				// built in InvokeOnRuntime set their event in finally, so a waiting caller is
				// released with default(T).
				try
				{
					workAction();
				}
				catch (System.Exception ex)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0,
						string.Format("Failed to invoke work action with {0}", ex));
				}

				++count;
			}

			stopWatch.Stop();
			var checkTime = stopWatch.ElapsedMilliseconds;

			if (count > 0)
			{
				traceSource.TraceEvent(TraceEventType.Verbose, 0,
					"ProcessQueuedWork ended. {0,2} requests in {1,3} ms {2}", count, checkTime,
					completed ? "C" : "A");
			}

			return true;
		}

		/// <summary>
		/// Cleanup and base disposal run only when IsOnEventLoopThread() is true. Otherwise the instance is
		/// passed to SaveBuilder and base.Dispose is not called here.
		/// </summary>
		protected override void Dispose(bool canDisposeManagedResources)
		{
			// Callbacks are removed only for managed disposal, and base.Dispose runs in finally
			// even if unregistering throws.
			if (DanteRuntime.IsOnEventLoopThread())
			{
				try
				{
					if (canDisposeManagedResources)
					{
						this.DanteRuntime.UnregisterHasWorkCallback(HasQueuedWork);
						this.DanteRuntime.UnregisterWorkCallback(
							DanteRuntime.WorkCallbackId.containerHeader);
					}
				}
				finally
				{
					base.Dispose(canDisposeManagedResources);
				}
			}
			else
			{
				DanteRuntime.QueueDisposal(this);
			}
		}

		private void InvokeOnRuntime(System.Action action, string operationName)
		{
			// Adapts an Action to the generic overload by returning true, which the caller
			// ignores.
			InvokeOnRuntime(() =>
			{
				action();
				return true;
			}, operationName);
		}

		/// <summary>
		/// When IsOnEventLoopThread() is true the function runs inline; otherwise it is queued and the
		/// caller blocks up to 10000 ms. On timeout the error is traced and default(T) is returned,
		/// so a timed-out bool query reads as false. The queued work may still run later and write
		/// to value.
		/// </summary>
		private T InvokeOnRuntime<T>(System.Func<T> function, string operationName)
		{
			// On the event loop thread itself the function runs directly, since blocking that
			// thread would wait on work it is registered to process.
			if (DanteRuntime.IsOnEventLoopThread())
			{
				return function();
			}

			var value = default(T);
			var completedEvent = new ManualResetEvent(false);
			workQueue.Enqueue(() =>
			{
				try
				{
					value = function();
				}
				finally
				{
					completedEvent.Set();
				}
			});

			try
			{
				// Any exception from the wait is swallowed, and whatever value holds at that
				// moment is returned.
				if (!completedEvent.WaitOne(WaitTimeoutMilliseconds))
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "Timed out waiting for {0}", operationName);
				}
			}
			catch (System.Exception)
			{
			}

			return value;
		}

		private bool GetSystemOptionsValid()
		{
			return base.SystemOptionsValid;
		}

		private bool GetSystemStateValid()
		{
			return base.SystemStateValid;
		}

		private Version GetManagerVersion()
		{
			return base.ManagerVersion;
		}


		/// <summary>
		/// Returns ushort, which the MaxDanteNetworks property widens to int.
		/// </summary>
		private ushort GetMaxDanteNetworks()
		{
			return base.MaxDanteNetworks;
		}


		private List<ManagerInterface> GetAvailableInterfaces()
		{
			return base.AvailableInterfaces;
		}

		private List<ManagerInterface> GetConfiguredInterfaces()
		{
			return base.ConfiguredInterfaces;
		}
	}
}
