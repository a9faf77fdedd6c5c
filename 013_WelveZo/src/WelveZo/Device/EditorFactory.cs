using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
	/// <summary>
	/// Sends ControllerMessages to the device in an asynchronous manneer.
	/// </summary>
	internal sealed class EditorFactory : IDisposable, IBuffersTxComponentStates
	{
		/// <summary>
		/// Static members are shared by every instance, so all device managers are served by one
		/// worker thread.
		/// </summary>
		private static readonly TraceSource currentKeywords = new SeverityTraceSource("WelveZo.Device.TxManager");
		private const string activeUserData = "WelveZo.Device.TxManager.ThreadCallback";
		/// <summary>
		/// Queue of managers with pending work; the single static worker thread drains it in
		/// arrival order.
		/// </summary>
		private static readonly BlockingCollection<EditorFactory> categoryInstance = new BlockingCollection<EditorFactory>(new ConcurrentQueue<EditorFactory>());
		private readonly OptionsOptions currentSyncObject;
		private readonly ITxManagerDelegate filterHeader;
		private long previousUri;
		private bool handlerMap;
		private static uint generatorID = 2000;
		private Timer parentColor;
		private readonly HashSet<object> managerInitialized = new HashSet<object>();
		private readonly object namesAvailable = new object();
		private bool previousPath = true;
		private readonly object colorHeader = new object();
		static EditorFactory()
		{
			// Background thread so the process can exit while the worker is still blocked waiting
			// on the queue.
			Thread thread = new Thread(ResolveDomain) { Name = activeUserData, IsBackground = true };
			ThreadManager.Add(thread);
			thread.Start();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="currentKeywords">Parent option</param>
		/// <param name="activeUserData">Controldelegate to perform the sending</param>
		public EditorFactory(OptionsOptions currentKeywords, ITxManagerDelegate activeUserData)
		{
			PriroraAssert.Assert(currentKeywords != null);
			PriroraAssert.Assert(activeUserData != null);

			filterHeader = activeUserData;
			currentSyncObject = currentKeywords;
			// Every change notification from the options object re-queues this manager and cancels
			// any pending status-check timer.
			currentSyncObject.filterHeader += SaveActivator;
		}

		private static void ClearDirectory(EditorFactory currentKeywords)
		{
			PriroraAssert.Assert(currentKeywords != null);
			// Contains scans the whole queue; this keeps a manager from being queued twice, but
			// the check and the Add are not one atomic step.
			if (!categoryInstance.Contains(currentKeywords))
			{
				categoryInstance.Add(currentKeywords);
			}
		}

		/// <summary>
		/// Thread callback to send attributes from the TxManager queue.
		/// </summary>
		private static void ResolveDomain()
		{
			ThreadManager.Add((string)null);

			try
			{
				// The outer loop restarts enumeration if GetConsumingEnumerable ever completes; an
				// exception from one manager is traced and the loop goes on with the next.
				while (true)
				{
					foreach (EditorFactory batcher in categoryInstance.GetConsumingEnumerable())
					{
						PriroraAssert.Assert(batcher != null);
						try
						{
							batcher.CloseDomain();
						}
						catch (Exception e)
						{
							currentKeywords.TraceEvent(TraceEventType.Critical, 0, "TxManager.ProcessQueue encountered unhandled exception: {0}", e);
						}
					}
				}
			}
			catch (Exception e)
			{
				currentKeywords.TraceEvent(TraceEventType.Critical, 0, "TxManager.ProcessQueue encountered unhandled exception: {0}", e);
			}
		}

		private void SaveActivator(object currentKeywords, EventArgs activeUserData)
		{
			ProcessTextFile();
			ClearDirectory(this);
		}

		/// <summary>
		/// Checks whether the sending time is elapsed.
		/// </summary>
		public bool ToggleServer
		{
			get
			{
				long currentTime = Stopwatch.GetTimestamp();
				return currentTime >= previousUri;
			}
		}

		/// <summary>
		/// Calculates the time after which sending is allowed.
		/// </summary>
		/// <param name="currentKeywords">Send interval in milliseconds (ms)</param>
		/// <returns>Time in ticks (NOT milliseconds) for which sending is prevented.</returns>
		private long BatchBuildQueue(uint currentKeywords)
		{
			// Zero cost means sending is allowed again immediately.
			if (currentKeywords == 0)
			{
				return 0;
			}
			const long calcPrecisionMs = 1000;
			// Example: 250 ms with a frequency of 10,000,000 ticks per second gives 0.25 *
			// 10,000,000 = 2,500,000 ticks.
			return (long)Math.Floor(currentKeywords / (double)calcPrecisionMs * Stopwatch.Frequency);
		}

		private void ConnectCommand(uint currentKeywords)
		{
			EditorFactory.currentKeywords.TraceEvent(TraceEventType.Verbose, 0, "Updating interval time with {0} ms.", currentKeywords);
			long interval = BatchBuildQueue(currentKeywords);
			previousUri = Stopwatch.GetTimestamp() + interval;
		}

		private void CloseDomain()
		{
			// A disposed manager drops its queued work without sending.
			if (handlerMap)
			{
				return;
			}

			// When not ready, buffering or still inside the pacing interval, the manager re-queues
			// itself, so the worker keeps polling it rather than waiting.
			if (!filterHeader.ReadyToTransmit() || ((IBuffersTxComponentStates)this).IsBuffering || !ToggleServer)
			{
				ProcessTextFile();
				ClearDirectory(this);
				return;
			}

			// At most 64 entries are taken per pass; anything left over is picked up by the
			// re-queue below.
			Arguments args = currentSyncObject.DisposeOptions(64);
			if (args.ParameterStates.Length == 0)
				return;

			currentKeywords.TraceEvent(TraceEventType.Verbose, 0, "{0} Component States to Send.", args.ParameterStates.Length);

			if (!filterHeader.TransmitArguments(args))
			{
				currentKeywords.TraceEvent(TraceEventType.Error, 0, "Failed to send Component States.");
			}
			else
			{
				// Pacing is only advanced after a successful send; a failed send leaves the
				// earlier deadline in place.
				uint interval = 0;

				foreach (ParameterStateCollection attributesOfType in args.ParameterStates)
				{
					ParameterId attributeId = attributesOfType.ParameterId;

					// Cost grows with the number of states, e.g. a 5 ms id with 4 states adds 20
					// ms.
					uint calculatedTransmitInterval = ParameterIdHelpers.CalculateWorkCostInMs(attributeId) * (uint)attributesOfType.States.Count();
					currentKeywords.TraceEvent(TraceEventType.Verbose, 0, "{0} {1}(s) ({2} ms).", attributesOfType.States.Count(),
						attributeId, calculatedTransmitInterval);

					interval += calculatedTransmitInterval;
				}

				ConnectCommand(interval);
			}

			// More pending work re-queues the manager; an empty queue instead arms the delayed
			// status check.
			if (currentSyncObject.CloseServer())
			{
				ClearDirectory(this);
			}
			else
			{
				UncheckRegistry();
			}
		}

		private void ProcessTextFile()
		{
			lock (colorHeader)
			{
				/*
				 * parentColor may be replaced from other threads, so it is read once
				 * into a local while holding colorHeader.
				 */
				Timer timerLocal = parentColor;
				if (timerLocal == null)
					return;
				timerLocal.Dispose();
			}
		}

		private void UncheckRegistry()
		{
			// Turning auto validation off stops new timers from being armed, but a timer that is
			// already running is not cancelled here.
			if (!previousPath)
			{
				return;
			}

			lock (colorHeader)
			{
				ProcessTextFile();
				// One-shot timer: it fires once after generatorID ms (2000 by default) and never
				// repeats.
				parentColor = new Timer(HideReference, null, generatorID, Timeout.Infinite);
			}
		}

		private void HideReference(object currentKeywords)
		{
			EditorFactory.currentKeywords.TraceEvent(TraceEventType.Information, 0, "AutoValidation: TxBatcher empty for {0}ms, requesting bulk status.", generatorID);
			// Buffering suppresses the status request even after the timer has fired.
			if (((IBuffersTxComponentStates)this).IsBuffering)
				return;

			filterHeader.TryValidate();
		}

		public void Dispose()
		{
			NavigateMenu(true);
		}

		private void NavigateMenu(bool currentKeywords)
		{
			try
			{
				if (!handlerMap && currentKeywords)
				{
					currentSyncObject.filterHeader -= SaveActivator;
					ProcessTextFile();
				}
			}
			finally
			{
				// Set in finally so the manager counts as disposed even if unsubscribing throws.
				handlerMap = true;
			}
		}

		internal static void AddEmulator(uint currentKeywords)
		{
			generatorID = currentKeywords;
		}

		internal static uint ListGroup()
		{
			return generatorID;
		}

		bool IBuffersTxComponentStates.IsBuffering
		{
			get
			{
				lock (namesAvailable)
				{
					int result = managerInitialized.Count;
					return  result != 0;
				}
			}
		}

		bool IBuffersTxComponentStates.StartBuffering(object currentKeywords)
		{
			lock (namesAvailable)
			{
				/*
				 * if we are handling a SystemCmds message, we are not at the moment supposed/expected to check 
				 * for state \in {Error, Warning}, so cancel a potentially running "double-check"-timer here	
				 */
				ProcessTextFile();
				// Returns false when this requester is already registered; requesters are not
				// counted, so one StopBuffering removes it.
				return managerInitialized.Add(currentKeywords);
			}
		}

		bool IBuffersTxComponentStates.StopBuffering(object currentKeywords)
		{
			lock (namesAvailable)
			{
				bool result = managerInitialized.Remove(currentKeywords);
				if (!result)
				{
					/*
					 * either StartBuffering was never called for this requester
					 * or it was already removed via StopBuffering
					 */
					return false;
				}
			}

			return true;
		}

		void IBuffersTxComponentStates.SetAutoValidateDevice(bool currentKeywords)
		{
			previousPath = currentKeywords;
		}
	}
}
