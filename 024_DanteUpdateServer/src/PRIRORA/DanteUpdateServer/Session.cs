namespace PRIRORA.DanteUpdateServer
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;
	using DanteFacade.Browsing;
	using PRIRORA.DanteSerialUpdate;
	using PRIRORA.DanteUpdateServer.Communication;
	using PRIRORA.SerialUpdate;
	using PRIRORA.Severity;
	using PRIRORA.UtilsLib;

	/// <summary>
	/// A Dante update session wraps the process of a serial Dante device software update as a single document.
	/// </summary>
	public sealed class Session : DisposableObject
	{
		#region Fields

		/// <summary>
		/// Constant indicating the timeout period in milliseconds used when configuring devices.
		/// </summary>
		public const Int32 TimeoutMilliseconds = 1000;

		private static readonly TraceSource TraceSource = new SeverityTraceSource(
			"DanteUpdateServer.Session", SourceLevels.Information);

		private static readonly object SyncObject = new Object();

		/// <summary>
		/// Counter of created sessions; used for assigning unique IDs.
		/// </summary>
		private static Int32 currentIdCounter;

		/// <summary>
		/// Ids come from a process-wide counter under a lock, so each session gets the next integer
		/// starting at 0 and ids are never reused within the process.
		/// </summary>
		private readonly Int32 id = FindFreeSessionId();

		/// <summary>
		/// Shared with device preparation and the programming continuation; cancelling it is the
		/// only way Abort stops a running session.
		/// </summary>
		private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

		private volatile Boolean disposed;

		private DanteProgrammingSpecification target;

		private State state = State.Idle;

		private Error error = Error.None;

		private Int32 progressPercentage;

		private UInt32 programmingTargetProgress;

		private CleanupTaskRunner cleanupTaskRunner;

		private ProgrammingSequencer programmingSequencer;

		/// <summary>
		/// Event for a change of <see cref="ProgressPercentage"/>.
		/// </summary>
		private EventHandler onProgressChanged;

		/// <summary>
		/// Event for a change of <see cref="State"/>.
		/// </summary>
		private EventHandler onStateChanged;

		#endregion

		internal Session(DanteProgrammingSpecification programmingInformationArgument)
		{
			PriroraAssert.Assert(programmingInformationArgument != null);
			this.target = programmingInformationArgument;
		}

		/// <summary>
		/// Event raised when <see cref="ProgressPercentage"/> has changed.
		/// </summary>
		public event EventHandler ProgressChanged
		{
			// Lock-free subscription: retry the compare-exchange until no other thread has swapped
			// the delegate in between, so concurrent add/remove calls never lose a handler.
			add
			{
				EventHandler originalValue = this.onProgressChanged;
				EventHandler assumedValue;
				do
				{
					assumedValue = originalValue;
					var newValue = (EventHandler)Delegate.Combine(assumedValue, value);
					originalValue = Interlocked.CompareExchange(ref this.onProgressChanged, newValue, assumedValue);
				}
				while (originalValue != assumedValue);
			}

			remove
			{
				EventHandler originalValue = this.onProgressChanged;
				EventHandler assumedValue;
				do
				{
					assumedValue = originalValue;
					var newValue = (EventHandler)Delegate.Remove(assumedValue, value);
					originalValue = Interlocked.CompareExchange(ref this.onProgressChanged, newValue, assumedValue);
				}
				while (originalValue != assumedValue);
			}
		}

		/// <summary>
		/// Event raised when <see cref="State"/> has changed.
		/// </summary>
		public event EventHandler StateChanged
		{
			add
			{
				EventHandler originalValue = this.onStateChanged;
				EventHandler assumedValue;
				do
				{
					assumedValue = originalValue;
					var newValue = (EventHandler)Delegate.Combine(assumedValue, value);
					originalValue = Interlocked.CompareExchange(ref this.onStateChanged, newValue, assumedValue);
				}
				while (originalValue != assumedValue);
			}

			remove
			{
				EventHandler originalValue = this.onStateChanged;
				EventHandler assumedValue;
				do
				{
					assumedValue = originalValue;
					var newValue = (EventHandler)Delegate.Remove(assumedValue, value);
					originalValue = Interlocked.CompareExchange(ref this.onStateChanged, newValue, assumedValue);
				}
				while (originalValue != assumedValue);
			}
		}

		#region Public properties

		/// <summary>
		/// Gets the ID of the given session.
		/// </summary>
		/// <value>The ID of the given session.</value>
		public Int32 Id
		{
			get
			{
				this.AssertNotDisposed();
				return this.id;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the update should be performed interactively.
		/// </summary>
		/// <value>A value indicating whether the update should be performed interactively.</value>
		public Boolean IsInteractive
		{
			get
			{
				// Read the field once into a local because Dispose sets it to null from another
				// thread.
				DanteProgrammingSpecification specification = this.target;
				return (specification != null) && specification.RunInteractively;
			}
		}

		/// <summary>
		/// Gets the current progress as a percentage.
		/// </summary>
		/// <value>The current progress as a percentage.</value>
		public Int32 ProgressPercentage
		{
			get
			{
				return this.progressPercentage;
			}
		}

		/// <summary>
		/// Gets the index of the target the device we are currently applying.
		/// </summary>
		public UInt32 ProgrammedTargetCounter
		{
			get
			{
				return this.programmingTargetProgress;
			}

			private set
			{
				this.programmingTargetProgress = value;
			}
		}

		/// <summary>
		/// Gets the total number of targets that we need to apply to the device.
		/// </summary>
		public UInt32 ProgrammableTargetCount
		{
			get
			{
				// Zero until the sequencer is built in ProgramTarget, and zero again after cleanup
				// releases it.
				ProgrammingSequencer sequencer = this.programmingSequencer;
				return sequencer != null ? sequencer.TargetCount : 0;
			}
		}

		/// <summary>
		/// Gets the name of the device instance that the update session targets, or an empty string if it is not loaded.
		/// </summary>
		public String TargetDeviceName
		{
			get
			{
				DanteProgrammingSpecification specification = this.target;
				return specification != null ? specification.Target.Name : String.Empty;
			}
		}

		/// <summary>
		/// Gets the current state of the given session.
		/// </summary>
		/// <value>The current state of the given session.</value>
		public State State
		{
			get
			{
				return this.state;
			}

			private set
			{
				// Setting the same state again raises no event and leaves the error untouched.
				if (this.state == value)
				{
					return;
				}

				this.state = value;
				TraceSource.TraceEvent(TraceEventType.Information, 0, "Dante update session state changed: {0}.", this);
				this.OnStateChanged();

				// If the state has changed to anything other than error, we reset the error to None.
				if (this.state != State.Error)
				{
					// State and Error set each other: a non-error state clears the error, and a
					// non-None error forces State.Error. The equality guards in both setters stop
					// this from recursing.
					this.Error = Error.None;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating the error of this session, if any is present.
		/// </summary>
		/// <value>A value indicating the error of this session, if any is present.</value>
		public Error Error
		{
			get
			{
				return this.error;
			}

			private set
			{
				if (this.error == value)
				{
					return;
				}

				this.error = value;
				TraceSource.TraceEvent(TraceEventType.Information, this.Id, "Error changed to {0}.", this.error);
				if (this.error != Error.None)
				{
					// Any error other than None moves the session into State.Error, which makes
					// CanAbort false and makes ApplyProgress ignore later progress.
					this.State = State.Error;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether an ongoing session can be aborted.
		/// </summary>
		/// <value>A value indicating whether an ongoing session can be aborted.</value>
		/// <returns><c>true</c> if an ongoing session can be aborted; otherwise, <c>false</c>.</returns>
		public bool CanAbort
		{
			get
			{
				// Abort is allowed only while work is in progress; before Run, after finishing, or
				// after an error there is nothing left to cancel.
				switch (this.State)
				{
					case State.Idle:
					case State.Finished:
					case State.Error:
						return false;

					default:
						return true;
				}
			}
		}

		private CleanupTaskRunner CleanupTaskRunner
		{
			get
			{
				return this.cleanupTaskRunner;
			}

			set
			{
				this.cleanupTaskRunner = value;
			}
		}

		#endregion

		/// <summary>
		/// Kicks off the serial update task of the given session.
		/// </summary>
		/// <returns><c>true</c> if the session could be started; otherwise, <c>false</c>.</returns>
		internal Boolean Run()
		{
			this.AssertNotDisposed();
			TraceSource.TraceEvent(TraceEventType.Start, this.Id, "Run");
			try
			{
				// If the current state isn't Idle, we can't run the procedure.
				if (this.State != State.Idle)
				{
					TraceSource.TraceEvent(
						TraceEventType.Warning, this.Id, "Run failed because state is not idle.");
					return false;
				}

				// Obtain the payload to run.
				var deviceConfigurationTask = this.PrepareDeviceAsync();
				if (deviceConfigurationTask == null)
				{
					TraceSource.TraceEvent(TraceEventType.Error, this.Id, "Run failed preparing device.");
					return false;
				}

				// The continuation is given the cancellation token, so after Abort it may never
				// run, and the programming task then ends as canceled.
				var programTargetTask =
					deviceConfigurationTask.ContinueWith<DeviceConfiguration>(this.ProgramTargetContinuation, this.cancellationTokenSource.Token);
					
				// Cleanup is scheduled on the programming task, not on preparation, so protect
				// mode is released only after programming ends, whether it succeeds, fails or is
				// aborted.
				this.CleanupTaskRunner = DevicePreparation.Instance.ScheduleCleanup(programTargetTask);
				// Subscribe after scheduling; the handler ignores the call while CleanupTaskRunner
				// is still null.
				this.CleanupTaskRunner.Completing += this.HandleCleanupTaskRunnerCompleting;
				
				TraceSource.TraceEvent(TraceEventType.Information, 0, "Successfully started running new Dante update session {0}.", this);
				return true;
			}
			finally
			{
				TraceSource.TraceEvent(TraceEventType.Stop, this.Id, "Run");
			}
		}

		/// <summary>
		/// Aborts the given session.
		/// </summary>
		/// <returns><c>true</c> if the session was in a state in which it could be aborted; otherwise, <c>false</c>.</returns>
		public Boolean Abort()
		{
			this.AssertNotDisposed();
			if (!this.CanAbort)
			{
				TraceSource.TraceEvent(TraceEventType.Warning, this.Id, "Abort {0} request rejected.", this);
				return false;
			}

			TraceSource.TraceEvent(TraceEventType.Information, this.Id, "Aborting {0}.");
			this.cancellationTokenSource.Cancel();
			TraceSource.TraceEvent(TraceEventType.Warning, 0, "Update session aborted ({0}).", this);
			return true;
		}

		/// <summary>
		/// Conditionally continues an interactive update session.
		/// </summary>
		/// <returns><c>true</c> if the session was interactive and in a state in which it could continue; otherwise, <c>false</c>.</returns>
		public Boolean InteractiveContinue()
		{
			if (!this.IsInteractive)
			{
				return false;
			}

			ProgrammingSession currentSession = SerialUpdateManager.Instance.Programmer.CurrentSession;
			return (currentSession != null) && currentSession.InteractiveContinue();
		}

		/// <summary>
		/// Prepares device for serial update.
		/// </summary>
		/// <returns>The task used for the preparing device.</returns>
		private Task<DeviceConfiguration> PrepareDeviceAsync()
		{
			TraceSource.TraceEvent(TraceEventType.Verbose, this.Id, "PrepareDeviceAsync.");
			var deviceConfigurationTask =
				DevicePreparation.Instance.PrepareDeviceForSerialUpdateAsync(
					this.target.Target, TimeoutMilliseconds, this.cancellationTokenSource);

			if (deviceConfigurationTask == null)
			{
				this.Error = Error.FailedToEstablishComms;
				return null;
			}

			// Preparation has only been queued at this point, so the state shows that
			// communication is in progress rather than finished.
			this.State = State.EstablishingCommunications;
			return deviceConfigurationTask;
		}
		
		/// <summary>
		/// Programs the target.
		/// </summary>
		/// <param name="deviceConfigurationTask">The task containing the device configuration for programming the
		/// given session.</param>
		/// <returns>The device configuration.</returns>
		private DeviceConfiguration ProgramTarget(Task<DeviceConfiguration> deviceConfigurationTask)
		{
			PriroraAssert.Assert(deviceConfigurationTask != null);
			TraceSource.TraceEvent(TraceEventType.Start, this.Id, "ProgramTarget.");
			try
			{
				// Did the create device preparation task fail?
				if (deviceConfigurationTask.Exception != null)
				{
					this.Error = Error.FailedToEstablishComms;
					// Rethrowing makes this task fault. Cleanup then returns false without reading
					// Result, so protect mode is not released on this path.
					throw deviceConfigurationTask.Exception;
				}

				// Was it canceled, meaning we must cancel as well?
				if (deviceConfigurationTask.IsCanceled)
				{
					// Returning null here ends the session with no configuration, so cleanup logs
					// a failure and never deconfigures.
					return null;
				}

				DeviceConfiguration deviceConfiguration = deviceConfigurationTask.Result;
				if (deviceConfiguration == null)
				{
					this.Error = Error.FailedToEstablishComms;
					return null;
				}

				var name = this.target.Target.Name;

				// Create our programming sequencer.
				string failureReason;
				this.programmingSequencer =
					SerialUpdateManager.Instance.BuildProgrammingSequencer(this.target, out failureReason);

				if (this.programmingSequencer == null)
				{
					TraceSource.TraceEvent(
						TraceEventType.Error,
						0,
						"ProgramTarget: failed to sequence serial programming of {0}: {1}",
						name,
						failureReason);
					this.Error = Error.FailedToEstablishComms;
					// The configuration is returned even when sequencing fails, so cleanup can
					// still turn protect mode off.
					return deviceConfiguration;
				}

				this.programmingSequencer.ProgressChanged += this.HandleProgressChanged;

				try
				{
					// Blocks this continuation thread until every target has been programmed;
					// progress arrives meanwhile through HandleProgressChanged.
					if (!this.programmingSequencer.PerformProgrammingSteps(true, this.target.ReloadTargetOnSuccess))
					{
						TraceSource.TraceEvent(TraceEventType.Error, 0, "ProgramTarget: failed programming {0}.", name);
						this.State = State.Error;

						// At this point the update has proved to be unsuccessful, but we still return the device
						// configuration as the cleanup task depends on it.
						return deviceConfiguration;
					}
				}
				catch (Exception exception)
				{
					TraceSource.TraceEvent(
						TraceEventType.Error, 0, "ProgramTarget: failed programming {0}: {1}.", name, exception.Message);
					// An exception during programming is logged and the session is put into error,
					// but the configuration is still returned so cleanup can run.
					this.State = State.Error;
				}

				return deviceConfiguration;
			}
			finally
			{
				TraceSource.TraceEvent(TraceEventType.Stop, this.Id, "ProgramTarget.");
			}
		}

		/// <summary>
		/// Applies progress to this instance.
		/// </summary>
		/// <param name="args">The progress arguments.</param>
		private void ApplyProgress(ProgressChangedEventArgs args)
		{
			PriroraAssert.Assert(args != null);
			// Once in error, later progress reports are dropped, so a late state update cannot
			// move the session out of the error state.
			if (this.State == State.Error)
			{
				TraceSource.TraceEvent(TraceEventType.Information, this.Id, "ApplyProgress: in error state.");
				return;
			}

			var updateAvailable = false;

			var newPercentage = args.ProgressPercentage;
			if (this.ProgressPercentage != newPercentage)
			{
				this.progressPercentage = newPercentage;
				updateAvailable = true;
			}

			if (this.programmingSequencer != null)
			{
				var currentTarget = this.programmingSequencer.CurrentTargetNumber;
				if (this.ProgrammedTargetCounter != currentTarget)
				{
					this.ProgrammedTargetCounter = currentTarget;
					updateAvailable = true;
				}
			}

			// UserState carries the programmer's state flags only when it has that type; anything
			// else is ignored.
			if (args.UserState is ProgrammingSession.States)
			{
				this.ApplyProgrammingState((ProgrammingSession.States)args.UserState);
			}

			if (updateAvailable)
			{
				this.OnProgressChanged();
			}
		}

		private void ApplyProgrammingState(ProgrammingSession.States state)
		{
			// The checks run in priority order: an error the target reports, then a local send
			// error, then a failing send or save. While sending or saving, the TimedOut flag is
			// treated as a failure of that phase.
			if (state.HasFlag(ProgrammingSession.States.RemoteError))
			{
				this.Error = Error.TargetProgrammingFailure;
				return;
			}

			if (state.HasFlag(ProgrammingSession.States.LocalError))
			{
				this.Error = Error.RequestRejectedByLocalClient;
				return;
			}

			if (state.HasFlag(ProgrammingSession.States.Sending))
			{
				if (state.HasFlag(ProgrammingSession.States.TimedOut))
				{
					this.Error = Error.TimedOutSending;
					return;
				}

				this.State = State.SendingData;
			}
			else if (state.HasFlag(ProgrammingSession.States.Saving))
			{
				if (state.HasFlag(ProgrammingSession.States.TimedOut))
				{
					this.Error = Error.TimedOutCommitting;
					return;
				}

				this.State = State.CommittingData;
			}
		}

		/// <summary>
		/// Handles the completion of the cleanup task.
		/// </summary>
		private void HandleCleanupCompleted()
		{
			// Guards against completion arriving before Run has stored the runner.
			if (this.CleanupTaskRunner == null)
			{
				return;
			}

			TraceSource.TraceEvent(TraceEventType.Information, this.Id, "HandleCleanupCompleted.");

			// An error reached earlier is kept, so the session never ends as Finished after a
			// failure.
			if (this.State != State.Error)
			{
				this.State = State.Finished;
			}

			var sequencer = this.programmingSequencer;
			if (sequencer != null)
			{
				// Unsubscribe and release the sequencer so a finished session raises no more
				// progress events.
				sequencer.ProgressChanged -= this.HandleProgressChanged;
				this.programmingSequencer = null;
			}
		}

		private void HandleProgressChanged(Object sender, ProgressChangedEventArgs args)
		{
			this.ApplyProgress(args);
		}

		private void HandleCleanupTaskRunnerCompleting(Object sender, EventArgs args)
		{
			((CleanupTaskRunner)sender).Completing -= this.HandleCleanupTaskRunnerCompleting;
			this.HandleCleanupCompleted();
		}

		private void OnProgressChanged()
		{
			EventHandler progressChanged = this.onProgressChanged;
			if (progressChanged != null)
			{
				progressChanged(this, EventArgs.Empty);
			}
		}

		private void OnStateChanged()
		{
			EventHandler stateChanged = this.onStateChanged;
			if (stateChanged != null)
			{
				stateChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets a string representation of the given instance.
		/// </summary>
		/// <returns>A string representation of the given instance.</returns>
		public override String ToString()
		{
			this.AssertNotDisposed();
			var sb = new StringBuilder().Append(base.GetType().Name).Append("[").Append(this.id).Append("]").Append("[")
				.Append(this.target.Target.Name).Append("]").Append("[").Append(this.State).Append("]");
			if (this.State == State.Error)
			{
				sb.Append("[").Append(this.Error).Append("]");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Disposes resources used by the given instance.
		/// </summary>
		/// <param name="disposing">Value indicating whether disposal is initiated by <see cref="IDisposable.Dispose"/>
		/// or from a destructor.</param>
		protected override void Dispose(Boolean disposing)
		{
			try
			{
				// Note: There's nothing to dispose when we're a destructor, so return immediately in that case.
				if (!disposing || this.disposed)
				{
					return;
				}

				this.onProgressChanged = null;
				this.onStateChanged = null;
				this.target = null;

				// Uninitializes the class.
				this.disposed = true;
			}
			finally
			{
				// Dispose parent as well.
				base.Dispose(disposing);
			}
		}

		[DebuggerStepThrough]
		private void AssertNotDisposed()
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException(typeof(Session).ToString());
			}
		}

		/// <summary>
		/// Finds the first available session ID.
		/// </summary>
		/// <returns>The first available session ID.</returns>
		private static Int32 FindFreeSessionId()
		{
			lock (SyncObject)
			{
				// Post-increment: the first session gets id 0.
				return currentIdCounter++;
			}
		}

		/// <summary>
		/// Continues with programming the target once the preparation of the remote device completes.
		/// </summary>
		/// <param name="configurationTask">The task which produces the device configuration.</param>
		/// <returns>The device configuration.</returns>
		private DeviceConfiguration ProgramTargetContinuation(Task<DeviceConfiguration> configurationTask)
		{
			return this.ProgramTarget(configurationTask);
		}
	}
}
