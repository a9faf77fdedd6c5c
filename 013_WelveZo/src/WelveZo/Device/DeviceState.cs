/*
 * Validates a device's vendor parameter state by polling for bulk status. Validate schedules a
 * one-shot timer whose delay comes from ComputeRequestDelay with 1500 and 6000 ms bounds. The
 * timer's handler sends a bulk status request and reschedules itself while a response is still
 * needed. CheckForBulkStatus receives incoming parameter collections; when it sees a
 * BulkStatusResponse it ends the wait and marks the state valid, which raises IsValidChanged. A
 * Failed status from the contract negotiator aborts this state for good, invalidating it and
 * stopping further requests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
    /// <summary>
    /// This is the heart of the vendor parameters. Manages the state of the PRIRORA ConMon Protocol vendor parameters on a particular Dante device,
    /// which are maintained on the device itself; most importantly the asserted Comms Contract.
    ///
    /// The state is validated (and the Comms Contract established) by receiving a "BulkStatusResponse" from the Dante device's PRIRORA ConMon Protocol server.
    /// </summary>
    internal sealed class DeviceState : IdDisposable, IValidatesState
    {
        #region Fields

        /// <summary>
        /// Bounds in milliseconds, the unit of System.Timers.Timer, passed to ComputeRequestDelay
        /// for each scheduled request.
        /// </summary>
        private const int BulkStatusRequestMinDelay = 1500;
        private const int BulkStatusRequestMaxDelay = 6000;

        private bool _isValid;
        private ParameterClient? _parameterClient;
        private MDDevice? _dddevice;
        private INegotiatesCommsContract? _negotiatesCommsContract;
        /// <summary>
        /// Volatile because it is written on timer callback threads and read by Validate and
        /// ValidationInProgress on other threads.
        /// </summary>
        private volatile bool _isAwaitingBulkStatusResponse;
        /// <summary>
        /// Latches a forced validation, so timer ticks keep requesting even when the state is
        /// already valid, until a bulk status response clears it.
        /// </summary>
        private bool _forceBulkStatusRequestDueToForceValidate;
        private bool _isAborted;
        /// <summary>
        /// Consulted only to decide whether the request log lines are written; the request is sent
        /// regardless.
        /// </summary>
        private readonly ExpBackoffThrottler _requestBulkStatusThrottler = new ExpBackoffThrottler();

        #endregion Fields

        #region Constructor

        internal DeviceState(ParameterClient parameterClient, MDDevice dddevice, INegotiatesCommsContract negotiatesCommsContract)
        {
            PriroraAssert.Assert(parameterClient != null);
            PriroraAssert.Assert(dddevice != null);
            PriroraAssert.Assert(negotiatesCommsContract != null);

            _parameterClient = parameterClient;
            _dddevice = dddevice;
            _negotiatesCommsContract = negotiatesCommsContract;
            // Subscribed here and removed in OnDisposing; a Failed agreement aborts this state
            // through ValidateState.
            _negotiatesCommsContract.AgreementStatusChanged += ValidateState;
        }

        #endregion Constructor

        #region IValidatesState members
        public bool IsValid
        {
            get { return _isValid; }
            private set
            {
                // Only actual changes raise IsValidChanged.
                if (_isValid == value)
                {
                    return;
                }
                _isValid = value;
                OnStateReceived();
            }
        }

        /// <summary>
        /// Will be set true for the duration of a request for PRIRORA ConMon bulk status.
        /// </summary>
        public bool ValidationInProgress
        {
            get { return _isAwaitingBulkStatusResponse; }
        }

        public bool Validate(bool forceValidate = false)
        {
            Trace(TraceEventType.Verbose, $"DeviceState.Validate; Forced = {forceValidate}");

            if (IsAborted)
            {
                Trace(TraceEventType.Verbose, "DeviceState.Validate: status aborted");
                return false;
            }

            // A timer chain is already pending and another would only duplicate requests;
            // returning true reports that validation is under way.
            if (_isAwaitingBulkStatusResponse)
            {
                Trace(TraceEventType.Verbose, "DeviceState.Validate: already awaiting BulkStatusResponse");
                return true;
            }

            // This is only a warning and the method continues; SendBulkStatusRequestIfRequired
            // later returns false if the device is still not composed.
            if (!_dddevice.IsComposed)
            {
                Trace(TraceEventType.Warning, "DeviceState.Validate: device has not been composed yet, so can not validate.");
            }

            // An unforced call on a valid state does nothing and returns false.
            if (!forceValidate && IsValid)
            {
                Trace(TraceEventType.Verbose, "DeviceState.Validate: state already valid.");
                return false;
            }

            ScheduleBulkStatusRequest(forceValidate);
            return true;
        }

        public bool Invalidate()
        {
            if (!IsValid)
            {
                return false;
            }
            Trace(TraceEventType.Verbose, "DeviceState.Invalidate.");
            IsValid = false;
            // Clearing the wait flag does not stop a timer that has already started; its handler
            // decides from IsAborted, IsValid and the force latch whether to send.
            _isAwaitingBulkStatusResponse = false;
            return true;
        }

        public event EventHandler IsValidChanged;

        private void OnStateReceived()
        {
            Trace(TraceEventType.Verbose, "DeviceState.OnIsValidChanged: {0}.", IsValid);

            var isValidChanged = IsValidChanged;
            if (isValidChanged != null)
            {
                isValidChanged(this, EventArgs.Empty);
            }
        }

        #endregion IValidatesState members

        #region Internals

        public bool IsAborted
        {
            get { return _isAborted; }
            private set { _isAborted = value; }
        }

        /// <summary>
        /// Abort the state - the parameters at a Dante device in a different subscription has changed in a way that we don't support (a new protocol version, etc)
        /// </summary>
        private void Abort()
        {
            Trace(TraceEventType.Verbose, "DeviceState.Abort.");
            // Abort is one-way because IsAborted is never reset; afterwards Validate,
            // CheckForBulkStatus and SendBulkStatusRequestIfRequired all return false.
            if (IsAborted)
            {
                Trace(TraceEventType.Verbose, "DeviceState.Abort: status already aborted.");
                return;
            }
            _isAwaitingBulkStatusResponse = false;
            IsAborted = true;
            // If the state was already invalid, Invalidate returns false and raises no event.
            Invalidate();
        }

        internal bool CheckForBulkStatus(IEnumerable<ParameterStateCollection> parameterStatesCollections)
        {
            PriroraAssert.Assert(parameterStatesCollections != null);

            if (IsAborted)
            {
                Trace(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: status aborted.");
                return false;
            }

            // Only a batch that contains at least one BulkStatusResponse counts; other parameter
            // updates leave validation untouched.
            var canSkip = !parameterStatesCollections.Select(p => p.ParameterId).Any(id => id == ParameterId.BulkStatusResponse);
            if (canSkip)
            {
                Trace(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: no bulk statuses.");
                return false;
            }

            Trace(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: received bulk status.");

            // Responses that arrive while offline are ignored, and the wait flag stays set.
            if (Router.IsOnline == false)
            {
                Trace(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: device offline; ignoring.");
                return false;
            }

            // A response satisfies any forced validation, so the latch and the wait flag are both
            // cleared; the next timer tick then finds a valid, unforced state and stops.
            _forceBulkStatusRequestDueToForceValidate = false;

            _isAwaitingBulkStatusResponse = false;
            // The initial-status log and IsValidChanged happen only on the change from invalid to
            // valid; repeated responses just return true.
            if (!IsValid)
            {
                IsValid = true;
                LogSuccessfullyConnectedAndObtainedInitialBulkStatus();
            }
            return true;
        }

        private void LogSuccessfullyConnectedAndObtainedInitialBulkStatus()
        {
            // The null-conditional chain makes a missing negotiator or contract log as "contract
            // unknown".
            string contractString = _negotiatesCommsContract?.Contract?.ToString() ?? "contract unknown";
            Trace(TraceEventType.Verbose, "Obtained initial bulk status of PRIRORA ConMon vendor parameters at Dante device \"{0}\" ({1}).", DeviceName, contractString);
        }

        /// <summary>
        /// We don't need much detail in the asynchronous request for bulk status; the message will tell us what we missed anyway.
        /// </summary>
        private void ScheduleBulkStatusRequest(bool forceValidate = false)
        {
            Trace(TraceEventType.Verbose, "DeviceState.ScheduleBulkStatusRequest.");

            // Set before the timer starts, so a concurrent Validate sees the wait and does not
            // schedule a second chain.
            _isAwaitingBulkStatusResponse = true;

            // OR-ing keeps an earlier forced request in effect when this call is not forced, as
            // with the reschedule after each send.
            _forceBulkStatusRequestDueToForceValidate |= forceValidate;

            // A new timer is created for each request; its handler unsubscribes, stops and
            // disposes it on the first elapse, so it fires once.
            var bulkStatusRequestDelayTimer = new System.Timers.Timer(ParameterClient.ComputeRequestDelay(BulkStatusRequestMinDelay, BulkStatusRequestMaxDelay));
            bulkStatusRequestDelayTimer.Elapsed += BulkStatusRequestDelayTimer_Elapsed;
            bulkStatusRequestDelayTimer.Start();
        }

        private void BulkStatusRequestDelayTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("BulkStatusRequestDelayTimer_Elapsed");
                var bulkStatusRequestDelayTimer = (System.Timers.Timer)sender;
                bulkStatusRequestDelayTimer.Elapsed -= BulkStatusRequestDelayTimer_Elapsed;
                bulkStatusRequestDelayTimer.Stop();
                bulkStatusRequestDelayTimer.Dispose();

                // The wait flag follows the result: true when a request was sent and another tick
                // is scheduled, false when nothing more is needed.
                _isAwaitingBulkStatusResponse = SendBulkStatusRequestIfRequired();
            }
            catch (Exception ex)
            {
                // On failure the wait is cleared so a later Validate can start again; the
                // exception is rethrown only when the process is set to end on unhandled
                // exceptions.
                _isAwaitingBulkStatusResponse = false;
                Trace(TraceEventType.Error, "BulkStatusRequestDelayTimer_Elapsed failed with {0}", ex);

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

        private bool SendBulkStatusRequestIfRequired()
        {
            if (IsAborted)
            {
                Trace(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: status aborted.");
                return false;
            }

            if (Router == null)
            {
                return false;
            }

            if (!Router.IsOnline)
            {
                Trace(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: device is offline; aborting bulk status request.");
                return false;
            }
            else if (_dddevice?.IsComposed != true)
            {
                Trace(TraceEventType.Warning, "DeviceState.SendBulkStatusRequestIfRequired: device is not composed.");
                // We may be able to proceed, but e.g. if the device is offline that would fail anyway.
                return false;
            }
            else
            {
                // Unless forced, an already valid state needs no request.
                if (!_forceBulkStatusRequestDueToForceValidate)
                {
                    if (IsValid)
                    {
                        Trace(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: state already validated.");
                        return false;
                    }
                }
            }

            Trace(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: sending bulk status request.");

            // Fields are read into locals because OnDisposing sets them to null, so each value is
            // checked once and then used.
            var parameterClient = _parameterClient;
            if (parameterClient == null)
            {
                return false;
            }

            var negotiatesCommsContract = _negotiatesCommsContract;
            if (negotiatesCommsContract == null)
            {
                return false;
            }

            // With no contract nothing is sent and no further tick is scheduled, which ends the
            // polling.
            var commsContract = negotiatesCommsContract.Contract;
            if (commsContract == null)
            {
                Trace(TraceEventType.Warning, "DeviceState.SendBulkStatusRequestIfRequired: no comms contract.");
                return false;
            }

            if (!_requestBulkStatusThrottler.ShouldThrottle())
            {
                if (IsValid)
                {
                    Trace(TraceEventType.Verbose, "Requesting states of PRIRORA ConMon Protocol parameters at Dante device \"{0}\" ({1}).", DeviceName, commsContract);
                }
                else
                {
                    Trace(TraceEventType.Verbose, "Requesting initial states of PRIRORA ConMon Protocol parameters at Dante device \"{0}\" ({1}).", DeviceName, commsContract);
                }
            }

            // The null-forgiving operator on Router relies on the null check above.
            parameterClient.SendBulkStatusRequest(Router!.Name, commsContract);

            // Rescheduling is unforced, but a force latch that is already set stays until a
            // response clears it, so polling continues until the state is valid and unforced.
            ScheduleBulkStatusRequest(false);
            return true;
        }

        private void ValidateState(object? sender, EventArgs e)
        {
            // The cast assumes the sender is the negotiator; only Failed aborts, while Agreed and
            // Pending are ignored.
            var ourSender = (INegotiatesCommsContract)sender;
            if (ourSender.AgreementStatus == AgreementStatus.Failed)
            {
                Abort();
            }
        }

        protected override void OnDisposing(bool isDisposing)
        {
            try
            {
                if (isDisposing)
                {
                    // Drops subscribers, unsubscribes from the negotiator so it no longer
                    // references this instance, and clears the references; any later timer tick
                    // then returns false at the composed-device check.
                    IsValidChanged = null;

                    var negotiatesCommsContract = _negotiatesCommsContract;
                    if (negotiatesCommsContract != null)
                    {
                        negotiatesCommsContract.AgreementStatusChanged -= ValidateState;
                    }
                    _parameterClient = null;
                    _dddevice = null;
                    _negotiatesCommsContract = null;
                }
            }
            finally
            {
                base.OnDisposing(isDisposing);
            }
        }

        #endregion Internals
    }
}
