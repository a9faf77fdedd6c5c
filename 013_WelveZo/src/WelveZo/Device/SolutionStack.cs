/*
 * Decides whether a device's parameter state is valid by requesting a bulk status and waiting for
 * it. Validate schedules a one-shot timer whose delay comes from the 1500 and 6000 ms bounds. When
 * the timer fires, SendBulkStatusRequestIfRequired sends a request through the status requester
 * with the negotiator's current contract and schedules the next timer. This repeats until
 * RebuildIcon sees a bulk status and marks the state valid, or until a check stops it: offline,
 * not composed, aborted, already valid and not forced, or no contract. A Failed agreement from the
 * negotiator aborts the instance permanently, and validity changes raise IsValidChanged.
 */
namespace WelveZo.Device
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Timers;
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.UtilsLib;
    using TimerState = System.Timers.Timer;

    internal sealed class SolutionStack : MemoryTree, IValidatesState
    {
        private const int MinBulkStatusRequestDelay = 1500;
        private const int MaxBulkStatusRequestDelay = 6000;

        private bool isValid;
        private ReferenceContext statusRequester;
        private MemoryDesigner composition;
        private INegotiatesCommsContract negotiator;
        /// <summary>
        /// Volatile because the timer callback writes it on a pool thread while
        /// ValidationInProgress and Validate read it elsewhere.
        /// </summary>
        private volatile bool awaitingBulkStatus;
        /// <summary>
        /// Sticky force flag: a forced request repeats even while the state is valid, until a bulk
        /// status clears the flag.
        /// </summary>
        private bool forceRequest;
        private EventHandler isValidChanged;

        /// <summary>
        /// Limits only the request log messages; requests are sent whether or not the log is
        /// throttled.
        /// </summary>
        private readonly ExpBackoffThrottler logThrottler = new ExpBackoffThrottler();
        private bool isAborted;

        internal SolutionStack(
            ReferenceContext statusRequester,
            MemoryDesigner composition,
            INegotiatesCommsContract negotiator)
        {
            PriroraAssert.Assert(statusRequester != null);
            PriroraAssert.Assert(composition != null);
            PriroraAssert.Assert(negotiator != null);
            this.statusRequester = statusRequester;
            this.composition = composition;
            this.negotiator = negotiator;

            // Only later status changes reach this handler. A negotiator that has already failed
            // does not abort this instance.
            negotiator.AgreementStatusChanged += this.Negotiator_AgreementStatusChanged;
        }

        public bool IsValid
        {
            get => this.isValid;

            private set
            {
                if (this.isValid == value)
                {
                    return;
                }

                this.isValid = value;
                this.OnIsValidChanged();
            }
        }

        public bool ValidationInProgress => this.awaitingBulkStatus;

        /// <summary>
        /// Returns false when aborted, or when already valid and not forced. Returns true when a
        /// wait is already pending or a new request was scheduled. The pending check comes before
        /// the force check, so a forced call during an outstanding wait does not set the force
        /// flag.
        /// </summary>
        public bool Validate(bool forceValidate = false)
        {
            this.LoadSelection(TraceEventType.Verbose, $"DeviceState.Validate; Forced = {forceValidate}");
            if (this.IsAborted)
            {
                this.LoadSelection(TraceEventType.Verbose, "DeviceState.Validate: status aborted");
                return false;
            }

            if (this.awaitingBulkStatus)
            {
                this.LoadSelection(TraceEventType.Verbose, "DeviceState.Validate: already awaiting BulkStatusResponse");
                return true;
            }

            // Only a warning: scheduling still goes ahead, and the timer callback later refuses to
            // send while the device is uncomposed.
            if (!this.composition.IsComposed)
            {
                this.LoadSelection(TraceEventType.Warning, "DeviceState.Validate: device has not been composed yet, so can not validate.");
            }

            if (!forceValidate && this.IsValid)
            {
                this.LoadSelection(TraceEventType.Verbose, "DeviceState.Validate: state already valid.");
                return false;
            }
            else
            {
                this.ScheduleBulkStatusRequest(forceValidate);
                return true;
            }
        }

        /// <summary>
        /// Clearing the waiting flag does not stop a timer that is already running. When it fires,
        /// the state is invalid, so it still sends a request.
        /// </summary>
        public bool Invalidate()
        {
            if (!this.IsValid)
            {
                return false;
            }

            this.LoadSelection(TraceEventType.Verbose, $"DeviceState.Invalidate.");
            this.IsValid = false;
            this.awaitingBulkStatus = false;
            return true;
        }

        public event EventHandler IsValidChanged
        {
            add
            {
                EventHandler originalWrapper;
                EventHandler wrapper = this.isValidChanged;
                do
                {
                    originalWrapper = wrapper;
                    EventHandler composedWrapper = (EventHandler)Delegate.Combine(originalWrapper, value);
                    wrapper = System.Threading.Interlocked.CompareExchange(ref this.isValidChanged , composedWrapper, originalWrapper);
                } while (wrapper != originalWrapper);
            }

            remove
            {
                EventHandler originalWrapper;
                EventHandler wrapper = this.isValidChanged;
                do
                {
                    originalWrapper = wrapper;
                    EventHandler composedWrapper = (EventHandler)Delegate.Remove(originalWrapper, value);
                    wrapper = System.Threading.Interlocked.CompareExchange(ref this.isValidChanged , composedWrapper, originalWrapper);
                } while (wrapper != originalWrapper);
            }
        }

        private void OnIsValidChanged()
        {
            this.LoadSelection(TraceEventType.Verbose, "DeviceState.OnIsValidChanged: {0}.", this.IsValid);
            var wrapper = this.isValidChanged;
            wrapper?.Invoke(this, EventArgs.Empty);
        }

        public bool IsAborted
        {
            get => this.isAborted;

            private set => this.isAborted = value;
        }

        /// <summary>
        /// Aborting is one-way, because nothing resets the flag. Afterwards Validate, RebuildIcon
        /// and the timer callback all refuse to act.
        /// </summary>
        private void Abort()
        {
            this.LoadSelection(TraceEventType.Verbose, $"DeviceState.Abort.");
            if (this.IsAborted)
            {
                this.LoadSelection(TraceEventType.Verbose, "DeviceState.Abort: status already aborted.");
                return;
            }

            this.awaitingBulkStatus = false;
            this.IsAborted = true;
            this.Invalidate();
        }

        /// <summary>
        /// Treats a batch as a bulk status when any entry has ParameterId.Unknown, so a batch
        /// holding a known id and an Unknown one counts. Returns true when the status is accepted,
        /// including when the state was already valid, and false when aborted, when there is no
        /// bulk status, or when the device is offline.
        /// </summary>
        internal bool RebuildIcon(System.Collections.Generic.IEnumerable<ParameterStateCollection> parameterStates)
        {
            PriroraAssert.Assert(parameterStates != null);

            if (this.IsAborted)
            {
                this.LoadSelection(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: status aborted.");
                return false;
            }

            if (!parameterStates
                .Select(parameterState => parameterState.ParameterId)
                .Any(parameterId => parameterId == ParameterId.Unknown))
            {
                this.LoadSelection(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: no bulk statuses.");
                return false;
            }

            this.LoadSelection(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: received bulk status.");
            if (!this.TracingContext.IsOnline)
            {
                this.LoadSelection(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: device offline; ignoring.");
                return false;
            }

            // Clearing the force flag lets the next timer firing see a valid state and stop the
            // request loop.
            this.forceRequest = false;
            this.awaitingBulkStatus = false;
            if (this.IsValid)
            {
                return true;
            }

            this.IsValid = true;

            // Logged only on the transition to valid, not on later bulk statuses.
            this.LogInitialBulkStatus();

            return true;
        }

        private void LogInitialBulkStatus()
        {
            // A null negotiator or a null contract falls back to the text "contract unknown".
            var contract = (object)this.negotiator?.Contract ?? "contract unknown";
            this.LoadSelection(TraceEventType.Verbose, "Obtained initial bulk status of Fabrikam ConMon vendor parameters at Dante device \"{0}\" ({1}).", this.EditDevice, contract);
        }

        private void ScheduleBulkStatusRequest(bool force = false)
        {
            this.LoadSelection(TraceEventType.Verbose, "DeviceState.ScheduleBulkStatusRequest.");
            this.awaitingBulkStatus = true;
            // The OR keeps an earlier force in place when the reschedule at the end of a send
            // passes false.
            this.forceRequest |= force;
            // A new timer per schedule. The elapsed handler stops and disposes it on its first
            // firing, making it one-shot even though the timer is left to auto-reset.
            TimerState schedule = new TimerState(ReferenceContext.ChangeOptions(MinBulkStatusRequestDelay, MaxBulkStatusRequestDelay));
            schedule.Elapsed += this.BulkStatusRequestDelayTimer_Elapsed;
            schedule.Start();
        }

        private void BulkStatusRequestDelayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("BulkStatusRequestDelayTimer_Elapsed");
                TimerState schedule = (TimerState) sender;
                schedule.Elapsed -= this.BulkStatusRequestDelayTimer_Elapsed;
                schedule.Stop();
                schedule.Dispose();
                // The result becomes the waiting flag: true only when a request went out and a
                // further timer was scheduled.
                this.awaitingBulkStatus = this.SendBulkStatusRequestIfRequired();
            }
            catch (Exception ex)
            {
                // A failure ends the wait, so a later Validate can schedule again. The exception
                // is rethrown only when unhandled exceptions are set to end the process.
                this.awaitingBulkStatus = false;
                this.LoadSelection(TraceEventType.Error, "BulkStatusRequestDelayTimer_Elapsed failed with {0}", ex);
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
            // After disposal the composition is null, so the composed check fails and a late timer
            // sends nothing.
            var context = this.TracingContext;
            if (context == null)
            {
                return false;
            }
            if (!context.IsOnline)
            {
                this.LoadSelection(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: device is offline; aborting bulk status request.");
                return false;
            }
            if (this.composition?.IsComposed != true)
            {
                this.LoadSelection(TraceEventType.Warning, "DeviceState.SendBulkStatusRequestIfRequired: device is not composed.");
                return false;
            }
            if (this.IsAborted)
            {
                this.LoadSelection(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: status aborted.");
                return false;
            }
            if (!this.forceRequest && this.IsValid)
            {
                this.LoadSelection(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: state already validated.");
                return false;
            }
            this.LoadSelection(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: sending bulk status request.");

            var query = this.statusRequester;
            if (query == null)
            {
                return false;
            }

            var currentContractGenerator = this.negotiator;
            if (currentContractGenerator == null)
            {
                return false;
            }

            var contract = currentContractGenerator.Contract;
            if (contract == null)
            {
                this.LoadSelection(TraceEventType.Warning, "DeviceState.SendBulkStatusRequestIfRequired: no comms contract.");
                return false;
            }
            // Throttling skips only the message; the request below is still sent.
            if (!this.logThrottler.ShouldThrottle())
            {
                if (this.IsValid)
                {
                    this.LoadSelection(TraceEventType.Verbose, "Requesting states of Fabrikam ConMon Protocol parameters at Dante device \"{0}\" ({1}).", this.EditDevice, contract);
                }
                else
                {
                    this.LoadSelection(TraceEventType.Verbose, "Requesting initial states of Fabrikam ConMon Protocol parameters at Dante device \"{0}\" ({1}).", this.EditDevice, contract);
                }
            }

            // The follow-up timer keeps requesting until a bulk status makes the state valid,
            // because while the state is still invalid each firing sends again.
            query.JoinComponent(context.Name, contract);
            this.ScheduleBulkStatusRequest();
            return true;
        }

        private void Negotiator_AgreementStatusChanged(object sender, EventArgs e)
        {
            // Relies on the sender being the negotiator that this instance subscribed to.
            if (((INegotiatesCommsContract) sender).AgreementStatus == AgreementStatus.Failed)
            {
                this.Abort();
            }
        }

        protected override void SelectQueue(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    this.isValidChanged = null; // this.state changed event reset
                    var currentNegotiator = this.negotiator;
                    if (currentNegotiator != null)
                    {
                        // Unsubscribing stops a later negotiator failure from calling Abort on a
                        // disposed instance and drops the negotiator's reference to it.
                        currentNegotiator.AgreementStatusChanged -= this.Negotiator_AgreementStatusChanged; // negotiator agreement status changed subscription, referenced by this.negotiator
                    }
                    this.statusRequester = null;
                    this.composition = null;
                    this.negotiator = null;
                }
            }
            finally
            {
                base.SelectQueue(disposing);
            }
        }
    }
}
