/*
 * Tracks whether a device's parameter state has been validated by a bulk status response, and
 * keeps requesting that response until one arrives. Validate schedules a one-shot timer whose
 * interval EditorSerializer.QuoteSolution derives from the 1500 and 6000 ms bounds. When the timer
 * fires, SendBulkStatusRequestIfRequired publishes a request through the transport and schedules
 * the next timer, so requests repeat while the state is invalid or a forced request is pending.
 * SaveStub receives incoming parameter states; a BulkStatus entry marks the state valid and clears
 * the pending and forced flags, so the next timer tick ends the cycle. A failed contract agreement
 * aborts the object, and after that no validation or request goes ahead.
 */
using DanteDotNet;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace WelveZo.Device
{
    /// <summary>
    /// IsValid, awaitingBulkStatus and forceRequest are shared by callers, incoming parameter
    /// updates and timer threads. Only awaitingBulkStatus is volatile.
    /// </summary>
    internal sealed class AssistantTable : ImageContext, IValidatesState
    {
        /// <summary>
        /// Together with the high constant below, these are the bounds in milliseconds passed to
        /// EditorSerializer.QuoteSolution to get each timer's interval.
        /// </summary>
        private const int bulkStatusRequestDelayLowMsec = 1500;

        private bool isValid;
        private const int bulkStatusRequestDelayHighMsec = 6000;
        /// <summary>
        /// This throttle only limits how often the request log lines are written.
        /// </summary>
        private readonly ExpBackoffThrottler requestLogThrottler = new ExpBackoffThrottler();
        private EditorSerializer transport;
        private TextFileSerializer deviceComposition;
        private INegotiatesCommsContract contractNegotiator;
        /// <summary>
        /// Set when a request is scheduled. Cleared when a bulk status arrives, a send attempt is
        /// declined, the timer handler fails, or the object is aborted or invalidated.
        /// </summary>
        private volatile bool awaitingBulkStatus;
        /// <summary>
        /// Set by a forced Validate and cleared only when a bulk status arrives, so a forced cycle
        /// keeps sending even while IsValid is true.
        /// </summary>
        private bool forceRequest;
        private EventHandler isValidChanged;
        /// <summary>
        /// Nothing clears this once it is set, so an abort is permanent for this instance.
        /// </summary>
        private bool isAborted;

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        internal AssistantTable(EditorSerializer transport, TextFileSerializer deviceComposition, INegotiatesCommsContract contractNegotiator)
        {
            PriroraAssert.Assert(transport != null);
            PriroraAssert.Assert(deviceComposition != null);
            PriroraAssert.Assert(contractNegotiator != null);
            this.transport = transport;
            this.deviceComposition = deviceComposition;
            this.contractNegotiator = contractNegotiator;
            // This subscription lets a failed agreement abort validation. DisposeTreeNode removes
            // the handler.
            contractNegotiator.AgreementStatusChanged += ContractNegotiator_AgreementStatusChanged;
        }

        #endregion

        #region General Properties

        public bool IsValid
        {
            get => isValid;
            private set
            {
                // The early return means IsValidChanged fires only on a real transition, not on
                // repeated sets of the same value.
                if (isValid == value) { return; }
                isValid = value;
                OnIsValidChanged();
            }
        }

        /// <summary>
        /// Reports that a request cycle is running, not that the device has replied.
        /// </summary>
        public bool ValidationInProgress => awaitingBulkStatus;

        #endregion General Properties

        #region Public methods

        /// <summary>
        /// Returns false when aborted, or when the state is already valid and the call is not
        /// forced. Returns true when a cycle is already running or is started here; for example,
        /// Validate(true) on a valid state starts a new cycle and returns true.
        /// </summary>
        public bool Validate(bool forceValidate = false)
        {
            ReplacePane(TraceEventType.Verbose, $"DeviceState.Validate; Forced = {forceValidate}");
            if (IsAborted)
            {
                ReplacePane(TraceEventType.Verbose, "DeviceState.Validate: status aborted");
                return false;
            }
            if (awaitingBulkStatus)
            {
                ReplacePane(TraceEventType.Verbose, "DeviceState.Validate: already awaiting BulkStatusResponse");
                return true;
            }
            // This is only a warning: scheduling still goes ahead, and the send step later
            // declines while the device is not composed.
            if (!deviceComposition.IsComposed)
            {
                ReplacePane(TraceEventType.Warning, "DeviceState.Validate: device has not been composed yet, so can not validate.");
            }
            if (!forceValidate && IsValid)
            {
                ReplacePane(TraceEventType.Verbose, "DeviceState.Validate: state already valid.");
                return false;
            }
            ScheduleBulkStatusRequest(forceValidate);
            return true;
        }

        /// <returns>true if state was invalidated by this call, false otherwise.</returns>
        public bool Invalidate()
        {
            // Only a valid state can be invalidated. Clearing awaitingBulkStatus lets the next
            // Validate start a fresh cycle instead of returning early.
            if (!IsValid) { return false; }
            ReplacePane(TraceEventType.Verbose, "DeviceState.Invalidate.");
            IsValid = false;
            awaitingBulkStatus = false;
            return true;
        }

        public event EventHandler IsValidChanged
        {
            add
            {
                EventHandler initial;
                EventHandler sub = isValidChanged;
                // Subscribes without a lock: it rebuilds the combined delegate and retries
                // whenever another thread has replaced isValidChanged between the read and the
                // CompareExchange.
                do
                {
                    initial = sub;
                    var added = initial + value;
                    sub = Interlocked.CompareExchange(ref isValidChanged, added, initial);
                }
                while ((object)sub != initial);
            }
            remove
            {
                EventHandler initial;
                EventHandler sub = isValidChanged;
                // Uses the same retry loop as add, but removes the handler instead of combining
                // it.
                do
                {
                    initial = sub;
                    var removed = initial - value;
                    sub = Interlocked.CompareExchange(ref isValidChanged, removed, initial);
                }
                while ((object)sub != initial);
            }
        }

        private void OnIsValidChanged()
        {
            ReplacePane(TraceEventType.Verbose, "DeviceState.OnIsValidChanged: {0}.", IsValid);
            // The event is raised on whichever thread changed IsValid, which may be a timer thread
            // or the caller of SaveStub.
            isValidChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Private properties

        public bool IsAborted { get => isAborted; private set => isAborted = value; }

        #endregion Private properties

        #region Private methods

        /// <summary>
        /// Called when the contract agreement fails. It clears the pending flag itself because
        /// Invalidate returns early, leaving the flag untouched, when the state is already invalid.
        /// </summary>
        private void Abort()
        {
            ReplacePane(TraceEventType.Verbose, "DeviceState.Abort.");
            if (IsAborted)
            {
                ReplacePane(TraceEventType.Verbose, "DeviceState.Abort: status already aborted.");
                return;
            }

            awaitingBulkStatus = false;

            IsAborted = true;
            Invalidate();
        }

        /// <summary>
        /// Returns true when the updates contain a BulkStatus entry and the device is online,
        /// whether or not the state was already valid. Returns false when aborted, when no
        /// BulkStatus entry is present, or when the device is offline.
        /// </summary>
        internal bool SaveStub(IEnumerable<ParameterStateCollection> parameterStates)
        {
            PriroraAssert.Assert(parameterStates != null);

            if (IsAborted)
            {
                ReplacePane(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: status aborted.");
                return false;
            }

            if (!parameterStates.Select(static parameterState => parameterState.ParameterId)
                    .Any(static parameterId => parameterId == ParameterId.BulkStatus))
            {
                ReplacePane(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: no bulk statuses.");
                return false;
            }

            ReplacePane(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: received bulk status.");

            if (!TracingContext.IsOnline)
            {
                ReplacePane(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: device offline; ignoring.");
                return false;
            }

            // Both flags are cleared before IsValid is set, so the next timer tick sees an
            // unforced, valid state and stops the cycle.
            forceRequest = false;
            awaitingBulkStatus = false;
            // The initial status is logged only on the invalid-to-valid transition.
            if (IsValid) { return true; }
            IsValid = true;
            LogInitialBulkStatus();

            return true;
        }

        private void LogInitialBulkStatus()
        {
            // Falls back to a text placeholder when the negotiator or its contract is null.
            var contract = (object)contractNegotiator?.Contract ?? "contract unknown";

            ReplacePane(TraceEventType.Verbose, "Obtained initial bulk status of PRIRORA ConMon vendor parameters at Dante device \"{0}\" ({1}).",
                IncreaseDomain, contract);
        }

        private void ScheduleBulkStatusRequest(bool force = false)
        {
            ReplacePane(TraceEventType.Verbose, "DeviceState.ScheduleBulkStatusRequest.");
            // Each call creates its own timer. A second call while one is pending adds another
            // timer rather than rescheduling the first.
            awaitingBulkStatus = true;
            // OR-ing keeps an earlier force request, so the unforced reschedule from
            // SendBulkStatusRequestIfRequired does not cancel it.
            forceRequest |= force;
            Timer bulkStatusRequestDelayTimer = new Timer(EditorSerializer.QuoteSolution(bulkStatusRequestDelayLowMsec, bulkStatusRequestDelayHighMsec));
            bulkStatusRequestDelayTimer.Elapsed += BulkStatusRequestDelayTimer_Elapsed;
            bulkStatusRequestDelayTimer.Start();
        }

        private void BulkStatusRequestDelayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("BulkStatusRequestDelayTimer_Elapsed");
                // Each timer is used once: the handler is detached and the timer stopped and
                // disposed before any work, so it cannot fire again.
                var timerL = (System.Timers.Timer)sender;
                timerL.Elapsed -= BulkStatusRequestDelayTimer_Elapsed;
                timerL.Stop();
                timerL.Dispose();
                // A true result means a request was sent and another timer scheduled, so the cycle
                // is still waiting. False ends the cycle.
                awaitingBulkStatus = SendBulkStatusRequestIfRequired();
            }
            catch (Exception ex)
            {
                // A failure ends the cycle; the next Validate can start a new one.
                awaitingBulkStatus = false;
                ReplacePane(TraceEventType.Error, "BulkStatusRequestDelayTimer_Elapsed failed with {0}", ex);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) { throw; }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Each guard returns false without sending, and the timer handler stores that false in
        /// awaitingBulkStatus.
        /// </summary>
        private bool SendBulkStatusRequestIfRequired()
        {
            if (IsAborted)
            {
                ReplacePane(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: status aborted.");
                return false;
            }
            var deviceL = TracingContext;
            if (deviceL == null) { return false; }
            if (!deviceL.IsOnline)
            {
                ReplacePane(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: device is offline; aborting bulk status request.");
                return false;
            }
            if (deviceComposition?.IsComposed != true)
            {
                ReplacePane(TraceEventType.Warning,
                    "DeviceState.SendBulkStatusRequestIfRequired: device is not composed.");
                return false;
            }
            if (!forceRequest && IsValid)
            {
                ReplacePane(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: state already validated.");
                return false;
            }
            ReplacePane(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: sending bulk status request.");

            // The local copies keep these values stable if DisposeTreeNode nulls the fields on
            // another thread between the check and the use.
            var transportL = transport;
            var controllerL = contractNegotiator;
            if (transportL == null || controllerL == null) { return false; }

            var contractL = controllerL.Contract;
            if ((object)contractL == null)
            {
                ReplacePane(TraceEventType.Warning,
                    "DeviceState.SendBulkStatusRequestIfRequired: no comms contract.");
                return false;
            }

            var cacheL = requestLogThrottler;
            var shouldThrottleResult = cacheL.ShouldThrottle();

            if (!shouldThrottleResult)
            {
                // When this branch sees IsValid true, forceRequest must be set, because of the
                // earlier guard. So the first message covers a forced refresh and the second
                // covers the initial request.
                if (IsValid)
                {
                    ReplacePane(TraceEventType.Verbose, "Requesting states of PRIRORA ConMon Protocol parameters at Dante device \"{0}\" ({1}).",
                        IncreaseDomain, contractL);
                }
                else
                {
                    ReplacePane(TraceEventType.Verbose, "Requesting initial states of PRIRORA ConMon Protocol parameters at Dante device \"{0}\" ({1}).",
                        IncreaseDomain, contractL);
                }
            }

            // The request is sent whether or not the log line above was throttled.
            transportL.PublishXmlFile(deviceL.Name, contractL);

            // Scheduling again retries a lost response after the next delay. The cycle stops once
            // a bulk status validates the state.
            ScheduleBulkStatusRequest();
            return true;
        }

        private void ContractNegotiator_AgreementStatusChanged(object sender, EventArgs e)
        {
            // Only Failed is acted on; Pending and Agreed leave the state unchanged.
            if (((INegotiatesCommsContract)sender).AgreementStatus == AgreementStatus.Failed)
            {
                Abort();
            }
        }

        #endregion

        /// <summary>
        /// Detaches from the negotiator so a later failed agreement no longer calls Abort here,
        /// then drops the references. A timer that fires afterwards is declined by the send step's
        /// null checks.
        /// </summary>
        protected override void DisposeTreeNode(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    isValidChanged = null;
                    INegotiatesCommsContract? t1L = this.contractNegotiator;
                    if (t1L != null)
                    {
                        t1L.AgreementStatusChanged -= this.ContractNegotiator_AgreementStatusChanged;
                    }
                    transport = null;
                    this.deviceComposition = null;
                    contractNegotiator = null;
                }
            }
            finally
            {
                base.DisposeTreeNode(disposing);
            }
        }
    }
}
