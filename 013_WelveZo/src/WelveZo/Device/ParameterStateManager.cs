namespace WelveZo.Device
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Manages the PRIRORA ConMon Protocol Parameter states of a generic wrapper device.  This includes responsibility for sending and receiving
    /// <see cref="ParameterStateCollection"/> instances, including assurance of validity.
    /// </summary>
    internal sealed class ParameterStateManager : DeviceHelper, IValidatesState
    {
        #region Constants

        /// <summary>
        /// The minimum number of milliseconds to delay before sending of a bulk-status request, to allow responses from multiple Dante devices.
        /// </summary>
        private const int MinBulkStatusRequestDelayMilliseconds = 1500;

        /// <summary>
        /// The maximum number of milliseconds to delay before sending of a bulk-status request, to allow responses from multiple Dante devices.
        /// </summary>
        private const int MaxBulkStatusRequestDelayMilliseconds = 6000;

        #endregion

        #region Fields

        /// <summary>
        /// Throttles the tracing of repeated bulk status requests.
        /// </summary>
        private readonly ExpBackoffThrottler traceThrottler = new ExpBackoffThrottler();

        /// <summary>
        /// Controller for BRS messages.
        /// </summary>
        private DevicesController devicesController;

        /// <summary>
        /// The '<see cref="IsValid"/> true' condition.
        /// </summary>
        private bool isValid;

        /// <summary>
        /// The <see cref="ComponentLookup"/> of the wrapper Dante device for which to manage state.
        /// </summary>
        private ComponentLookup device;

        /// <summary>
        /// The <see cref="INegotiatesCommsContract"/> by which the comms contract has been negotiated.
        /// </summary>
        private INegotiatesCommsContract contractNegotiation;

        /// <summary>
        /// The '<see cref="ValidationInProgress"/> = <c>true</c>' condition.
        /// </summary>
        private volatile bool validationInProgress;

        /// <summary>
        /// This flag is OR-ed in by every schedule and cleared only when a bulk status response
        /// arrives. A forced request therefore survives later unforced reschedules.
        /// </summary>
        private bool forceBulkStatusRequest;

        /// <summary>
        /// The '<see cref="IsValid"/> event to notify of changes to IsValid.
        /// </summary>
        private EventHandler isValidChanged;

        /// <summary>
        /// Nothing shown here sets this back to false. Once aborted, Validate and CheckForBulkStatus always
        /// return false.
        /// </summary>
        private bool isAborted;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterStateManager"/> class.
        /// </summary>
        /// <param name="devicesController">
        /// Stateful object to use for Tx of control messages.
        /// </param>
        /// <param name="device">
        /// The <see cref="ComponentLookup"/> holding the state for which to manage validity.
        /// </param>
        /// <param name="contractNegotiation">
        /// The negotiation of the comms contract with the device.
        /// </param>
        internal ParameterStateManager(DevicesController devicesController, ComponentLookup device, INegotiatesCommsContract contractNegotiation)
        {
            // The caller's controller is used to send messages.
            PriroraAssert.Assert(devicesController != null);

            // The caller's device holds the state for which to manage validity.
            PriroraAssert.Assert(device != null);

            // The negotiation supplies the contract that every bulk status request is sent under.
            PriroraAssert.Assert(contractNegotiation != null);

            // Store the parameter to membership for later use.
            this.devicesController = devicesController;
            this.device = device;
            this.contractNegotiation = contractNegotiation;

            // Register for changes to comms contract negotiation.
            contractNegotiation.AgreementStatusChanged += this.OnAgreementStatusChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether no parameter validation is required.  This notes that DOES NOT deny
        /// <see cref="ValidationInProgress"/>, or <see cref="Validate"/> "forcing" a validation.
        /// </summary>
        /// <remarks>
        /// If <c>true</c> this value is guaranteed available immediately after retrieving a reference, whereas the reliability of other responses are determined
        /// solely by <see cref="ValidationInProgress"/>.
        /// </remarks>
        public bool IsValid
        {
            get
            {
                return isValid;
            }

            private set
            {
                // The event is raised only on a real change, so setting the same value repeatedly
                // notifies no one.
                if (isValid == value)
                {
                    return;
                }

                isValid = value;

                this.OnIsValidChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether a bulk status request has been scheduled or sent, and validation is still in progress.
        /// </summary>
        public bool ValidationInProgress
        {
            get
            {
                return validationInProgress;
            }
        }

        /// <summary>
        /// Requests that the device have reliable state, by requesting bulk state if necessary.  This immediately updates
        /// the <see cref="IsValid"/> condition, and may immediately result in change or non-change to the condition as a result.
        /// </summary>
        /// <param name="forceValidate">
        /// If <c>true</c>, <see cref="Validate"/> will ignore the <see cref="IsValid"/> condition, and require that the parameter states be reobtained.
        /// </param>
        /// <returns>
        /// <c>True</c> if validation is in progress as a result of calling this method, otherwise <c>false</c>.
        /// </returns>
        public bool Validate(bool forceValidate = false)
        {
            // Log purely for debug.
            this.Trace(TraceEventType.Verbose, string.Format("DeviceState.Validate; Forced = {0}", forceValidate));

            // Abort is terminal: no bulk status request is scheduled after it.
            if (this.IsAborted)
            {
                this.Trace(TraceEventType.Verbose, "DeviceState.Validate: status aborted");
                return false;
            }

            // This returns true without starting a second timer, so concurrent callers share one
            // pending request.
            if (validationInProgress)
            {
                this.Trace(TraceEventType.Verbose, "DeviceState.Validate: already awaiting BulkStatusResponse");
                return true;
            }

            // An uncomposed device only warns here. The timer handler checks composition again
            // before anything is sent.
            if (!device.IsComposed)
            {
                this.Trace(TraceEventType.Warning, "DeviceState.Validate: device has not been composed yet, so can not validate.");
            }

            // Without force, a valid state starts nothing and reports that no validation is in
            // progress.
            if (!forceValidate && this.IsValid)
            {
                this.Trace(TraceEventType.Verbose, "DeviceState.Validate: state already valid.");
                return false;
            }

            this.ScheduleBulkStatusRequest(forceValidate);
            return true;
        }

        /// <summary>
        /// Invalidates the device in regard to ensuring state validity, such that future attempts to access PRIRORA ConMon Protocol state will result in
        /// a new bulk REQUEST being sent out for that state on the network.
        /// </summary>
        /// <returns>
        /// <c>True</c> if the state had been valid, otherwise <c>false</c>.
        /// </returns>
        public bool Invalidate()
        {
            // When the state is already invalid, nothing changes, including the
            // validationInProgress flag.
            if (!this.IsValid)
            {
                // Nothing to do
                return false;
            }

            this.Trace(TraceEventType.Verbose, "DeviceState.Invalidate.");

            // The event is raised inside this setter, so handlers run before validationInProgress
            // is cleared on the next line.
            this.IsValid = false;
            validationInProgress = false;
            return true;
        }

        /// <summary>
        /// Notifications that an important state change can be read anytime after this event is raised.  This event
        /// is raised whenever the value of "is valid" changes, including when data become "not valid" as a result of
        /// aborting validation.
        /// </summary>
        public event EventHandler IsValidChanged
        {
            add
            {
                // This is a lock-free add. Delegate.Combine builds a new delegate, and
                // CompareExchange stores it only if no other thread replaced the field meanwhile;
                // otherwise it retries.
                var current = isValidChanged;
                while (true)
                {
                    var expected = current;
                    var combined = Delegate.Combine(current, value);
                    current = Interlocked.CompareExchange(ref isValidChanged, (EventHandler)combined, expected);

                    if (ReferenceEquals(current, expected))
                    {
                        // End the `while` loop.
                        break;
                    }
                }
            }
            remove
            {
                var current = isValidChanged;
                while (true)
                {
                    var expected = current;
                    var remaining = Delegate.Remove(current, value);
                    current = Interlocked.CompareExchange(ref isValidChanged, (EventHandler)remaining, expected);

                    if (ReferenceEquals(current, expected))
                    {
                        // End the "while" loop.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Performs side-effecting operations when <see cref="IsValid"/> has changed.
        /// </summary>
        private void OnIsValidChanged()
        {
            this.Trace(TraceEventType.Verbose, "DeviceState.OnIsValidChanged: {0}.", this.IsValid);

            // Copying to a local means a concurrent remove between the null check and the call
            // cannot leave a null to invoke.
            var handler = isValidChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets a value indicating whether validation has been aborted.
        /// </summary>
        public bool IsAborted
        {
            get
            {
                return isAborted;
            }
            private set
            {
                isAborted = value;
            }
        }

        /// <summary>
        /// Aborts validation, and prevents any future validation; this invalidates the device's state.
        /// </summary>
        private void Abort()
        {
            this.Trace(TraceEventType.Verbose, "DeviceState.Abort.");

            if (this.IsAborted)
            {
                this.Trace(TraceEventType.Verbose, "DeviceState.Abort: status already aborted.");
                return;
            }

            // The flag is cleared before marking aborted, so ValidationInProgress never reports
            // true for an aborted state.
            validationInProgress = false;
            this.IsAborted = true;
            // Invalidate raises IsValidChanged only if the state was valid at this point.
            this.Invalidate();
        }

        /// <summary>
        /// Tests each reported member of <paramref name="parameterStates"/> for Bulk Status identification, and if any parameter state valid for bulk status, exactly 
        /// once, sets the device state as validated.
        /// </summary>
        /// <remarks>Any bulk status request should always result in a single bulk status response containing the complete device state per the Dante device
        /// at runtime, however due to packet-merging or rare debug cases, not all bulk status "responses" will contain exactly one complete set of bulk status states.
        /// As a device tends to receive all state at once, or none, because of the way the wrapper device repopulates its state with each such bulk
        /// status response, it is generally unreliable to do anything upon "CheckForBulkStatusResponse", but to set "is valid true" independently of the content.</remarks>
        /// <param name="parameterStates">The response from the server.</param>
        internal bool CheckForBulkStatus(IEnumerable<ParameterStateCollection> parameterStates)
        {
            // Parse/filter state only if bulk status, otherwise ignore.
            PriroraAssert.Assert(parameterStates != null);

            if (this.IsAborted)
            {
                this.Trace(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: status aborted.");
                return false;
            }

            // One bulk status entry anywhere in the batch is enough. The other entries are not
            // examined here.
            bool hasBulkStatus = parameterStates.Select(state => state.ParameterId).Any(parameterId => parameterId == ParameterId.BulkStatus);

            if (!hasBulkStatus)
            {
                // Not valid and not invalid; ignore non-bulk status responses.
                this.Trace(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: no bulk statuses.");
                return false;
            }

            this.Trace(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: received bulk status.");

            // When IsOnline is false, the response is dropped and neither flag is
            // cleared. Validation then stays in progress and the retry timer keeps running.
            if (!TracingContext.IsOnline)
            {
                this.Trace(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: device offline; ignoring.");
                return false;
            }

            // Turning off each of these ensures that the next request must send the bulk status request one.	
            this.forceBulkStatusRequest = false;
            validationInProgress = false;

            // A repeated bulk status response while valid returns true but raises no event.
            if (this.IsValid)
            {
                // State still reported valid, ignore.
                return true;
            }

            // Invalid -> valid transition.
            this.IsValid = true;
            // The initial trace is written only on the invalid-to-valid transition, not for every
            // later bulk status.
            this.TraceInitialBulkStatus();

            return true;
        }

        private void TraceInitialBulkStatus()
        {
            var negotiation = contractNegotiation;
            // A missing negotiation or contract is traced as "contract unknown" rather than
            // failing.
            var contract = (negotiation != null ? negotiation.Contract : null) ?? (object)"contract unknown";
            this.Trace(
                TraceEventType.Verbose,
                "Obtained initial bulk status of PRIRORA ConMon vendor parameters at Dante device \"{0}\" ({1}).",
                this.DeviceName,
                contract);
        }
        
        /// <summary>
        /// Schedules a delayed sending of a bulk status request after a random delay.
        /// </summary>
        /// <param name="forceRequest">
        /// If <c>true</c> the request is sent even if the state is already valid.
        /// </param>
        private void ScheduleBulkStatusRequest(bool forceRequest = false)
        {
            // Log purely for debug.
            this.Trace(TraceEventType.Verbose, "DeviceState.ScheduleBulkStatusRequest.");
            
            // Publish that validation is in progress.
            validationInProgress = true;
            // OR-ing the flag means an unforced reschedule, such as the retry after a send, cannot
            // clear a pending force.
            this.forceBulkStatusRequest |= forceRequest;

            // Delay randomly, so that responses from multiple devices get bundled.
            var timer = new System.Timers.Timer(DevicesController.GenerateRandomisedRequestDelayMilliseconds(MinBulkStatusRequestDelayMilliseconds, MaxBulkStatusRequestDelayMilliseconds));
        
            // Timer events for delayed BRS must call SendBulkStatusRequestIfRequired, so that connection state can be properly asserted.
            timer.Elapsed += this.BulkStatusRequestDelayTimer_Elapsed;
            timer.Start();
        }
        
        private void BulkStatusRequestDelayTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Elapsed runs on a thread-pool thread, so it is named for debugging and cleared
                // in finally.
                ThreadManager.AddAndSetDebugName("BulkStatusRequestDelayTimer_Elapsed");

                // Stop and dispose the single-use timer.
                var timer = (System.Timers.Timer)sender;
                // The timer is detached and disposed before the send, so it cannot fire again even
                // if the send throws.
                timer.Elapsed -= this.BulkStatusRequestDelayTimer_Elapsed;
                timer.Stop();
                timer.Dispose();

                // The flag stays true only when a request was sent and a follow-up timer was
                // scheduled. Any skipped check ends validation.
                validationInProgress = this.SendBulkStatusRequestIfRequired();
            }
            catch (Exception exception)
            {
                // Clearing the flag lets a later Validate start again after a failure instead of
                // reporting "already awaiting".
                validationInProgress = false;

                this.Trace(
                    TraceEventType.Error,
                    "BulkStatusRequestDelayTimer_Elapsed failed with {0}",
                    exception);

                // The exception is rethrown only when the process is configured to terminate on
                // unhandled exceptions. Otherwise it is logged and swallowed.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
        
        /// <summary>
        /// Verifies that bulk status should be obtained, and sends the request if we should.
        /// </summary>
        private bool SendBulkStatusRequestIfRequired()
        {
            // Abort is terminal: no further bulk status request is sent after it.
            if (this.IsAborted)
            {
                this.Trace(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: status aborted.");
                return false;
            }

            // With no tracing context there is no device name to address, so validation ends
            // without a request.
            var context = this.TracingContext;
            if (context == null)
            {
                return false;
            }

            if (!context.IsOnline)
            {
                this.Trace(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: device is offline; aborting bulk status request.");
                return false;
            }

            if (device?.IsComposed != true)
            {
                this.Trace(TraceEventType.Warning, "DeviceState.SendBulkStatusRequestIfRequired: device is not composed.");
                return false;
            }

            // This repeats the Validate test, but against the force flag accumulated over the
            // delay. A state that became valid meanwhile cancels an unforced request.
            if (!this.forceBulkStatusRequest && this.IsValid)
            {
                this.Trace(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: state already validated.");
                return false;
            }

            this.Trace(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: sending bulk status request.");
            // The fields are read into locals because Dispose nulls them on dispose. A timer
            // firing after disposal finds null and stops.
            var controller = devicesController;
            if (controller == null)
            {
                return false;
            }

            var negotiation = contractNegotiation;
            if (negotiation == null)
            {
                return false;
            }

            // Without a contract no request can be composed, so validation ends here until
            // Validate is called again.
            var contract = negotiation.Contract;
            if (contract == null)
            {
                this.Trace(TraceEventType.Warning, "DeviceState.SendBulkStatusRequestIfRequired: no comms contract.");
                return false;
            }

            // The throttler limits only the trace. The request below is sent either way.
            if (!traceThrottler.ShouldThrottle())
            {
                // Only trace one message instead of 20 messages  if this is a repeated thing happening a lot.
                if (this.IsValid)
                {
                    this.Trace(
                        TraceEventType.Verbose,
                        "Requesting states of PRIRORA ConMon Protocol parameters at Dante device \"{0}\" ({1}).",
                        this.DeviceName,
                        contract);
                }
                else
                {
                    this.Trace(
                        TraceEventType.Verbose,
                        "Requesting initial states of PRIRORA ConMon Protocol parameters at Dante device \"{0}\" ({1}).",
                        this.DeviceName,
                        contract);
                }
            }

            // Name is passed as the device name for the outgoing request.
            controller.RequestBulkStatus(context.Name, contract);
            // Rescheduling turns this into a retry loop. Until a bulk status response clears the
            // flags, the request repeats every 1.5 to 6 s. It stops once the state is valid and
            // unforced, or when any check above fails.
            this.ScheduleBulkStatusRequest();

            return true;
        }

        /// <summary>
        /// Handles changes to the agreement status of the comms contract.
        /// </summary>
        private void OnAgreementStatusChanged(object sender, EventArgs e)
        {
            // Only Failed aborts; Pending and Agreed need no action here. The cast assumes the
            // sender is the negotiation this instance subscribed to.
            if (((INegotiatesCommsContract)sender).AgreementStatus == AgreementStatus.Failed)
            {
                this.Abort();
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Dropping subscribers keeps this disposed instance from holding them or
                    // notifying them again.
                    this.isValidChanged = null;

                    var negotiation = this.contractNegotiation;
                    if (negotiation != null)
                    {
                        // Unsubscribing stops a later failed agreement from calling Abort on a
                        // disposed instance.
                        negotiation.AgreementStatusChanged -= this.OnAgreementStatusChanged;
                    }

                    // With these cleared, a timer still pending returns false instead of sending.
                    this.devicesController = null;
                    this.device = null;
                    this.contractNegotiation = null;
                }
            }
            finally
            {
                // The base cleanup runs even if the cleanup above throws.
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
