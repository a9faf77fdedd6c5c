using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;
using Timer = System.Timers.Timer;

namespace WelveZo.Device
{
    /// <summary>
    /// Tracks validity status of a device.
    /// </summary>
    internal sealed class ConfigType : PluginQueue, IValidatesState
    {
        /// <summary>
        /// Minimum time to delay in ms after receiving an implication
        /// that a bulk status request might be required but before
        /// sending the request.
        /// </summary>
        private const int MinBulkStatusDelayMilliseconds = 1500;

        /// <summary>
        /// Maximum time to delay in ms after receiving an implication
        /// that a bulk status request might be required but before
        /// sending the request.
        /// </summary>
        private const int MaxBulkStatusDelayMilliseconds = 6000;
        
        private readonly ExpBackoffThrottler logThrottler = new ExpBackoffThrottler();

        private ServerEditor operationSender;
        private QueueDesigner componentContainer;
        private INegotiatesCommsContract deviceClient;

        /// <summary>
        /// True if IsValid or false otherwise.
        /// </summary>
        private bool isValid;

        /// <summary>
        /// True if IsAborted or false otherwise.
        /// </summary>
        private bool isAborted;
        
        /// <summary>
        /// True when awaiting a bulk status, otherwise false, corresponding
        /// to ValidationInProgress.
        /// </summary>
        private volatile bool validationInProgress;
        
        /// <summary>
        /// True if a bulk status request must be sent even when the state
        /// is already valid.
        /// </summary>
        private bool bulkStatusRequestForced;
        
        private EventHandler isValidChanged;
        
        internal ConfigType(
            ServerEditor conMonClient,
            QueueDesigner deviceComponentContainer,
            INegotiatesCommsContract deviceClient)
        {
            PriroraAssert.Assert(conMonClient != null);
            PriroraAssert.Assert(deviceComponentContainer != null);
            PriroraAssert.Assert(deviceClient != null);
            
            operationSender = conMonClient;
            componentContainer = deviceComponentContainer;
            this.deviceClient = deviceClient;
            
            deviceClient.AgreementStatusChanged += OnAgreementStatusChanged;
        }

        public bool IsValid
        {
            get => isValid;

            private set
            {
                // The event is raised only on a real change, so setting the same value twice never
                // notifies twice.
                if (isValid == value)
                {
                    return;
                }
                isValid = value;
                OnIsValidChanged();
            }
        }
        
        /// <summary>
        /// True when awaiting bulk status after calling Validate or CheckForBulkStatus.
        /// </summary>
        public bool ValidationInProgress => validationInProgress;
        
        /// <inheritdoc />
        public bool Validate(bool forceValidate = false)
        {
            QuoteStream(TraceEventType.Verbose, $"DeviceState.Validate; Forced = {forceValidate}");
            if (IsAborted)
            {
                QuoteStream(TraceEventType.Verbose, "DeviceState.Validate: status aborted");
                return false;
            }
            // A request is already scheduled or outstanding, so no second timer is started.
            // Returning true tells the caller that validation is under way.
            if (validationInProgress)
            {
                QuoteStream(TraceEventType.Verbose, "DeviceState.Validate: already awaiting BulkStatusResponse");
                return true;
            }
            // This case is only logged; the request is still scheduled, and the timer callback
            // checks composition again before it sends.
            if (!componentContainer.IsComposed)
            {
                QuoteStream(TraceEventType.Warning, "DeviceState.Validate: device has not been composed yet, so can not validate.");
            }
            if (!forceValidate && IsValid)
            {
                QuoteStream(TraceEventType.Verbose, "DeviceState.Validate: state already valid.");
                return false;
            }
            ScheduleBulkStatusRequest(forceValidate);
            return true;
        }
        
        /// <inheritdoc />
        public bool Invalidate()
        {
            if (!IsValid)
            {
                return false;
            }
            QuoteStream(TraceEventType.Verbose, "DeviceState.Invalidate.");
            IsValid = false;
            // Clearing the in-progress flag lets the next Validate schedule a new request instead
            // of being treated as already waiting.
            validationInProgress = false;
            return true;
        }

        /// <inheritdoc />
        public event EventHandler IsValidChanged
        {
            add
            {
                EventHandler onIsValidChanged;
                EventHandler newOnIsValidChanged;
                // Adds the handler without a lock by retrying a compare-and-swap until no other
                // thread has changed the delegate in between.
                do
                {
                    onIsValidChanged = isValidChanged;
                    newOnIsValidChanged = (EventHandler)Delegate.Combine(onIsValidChanged, value);
                } while (onIsValidChanged != System.Threading.Interlocked.CompareExchange(ref isValidChanged, newOnIsValidChanged, onIsValidChanged));
            }
            remove
            {
                EventHandler onIsValidChanged;
                EventHandler newOnIsValidChanged;
                do
                {
                    onIsValidChanged = isValidChanged;
                    newOnIsValidChanged = (EventHandler)Delegate.Remove(onIsValidChanged, value);
                } while (onIsValidChanged != System.Threading.Interlocked.CompareExchange(ref isValidChanged, newOnIsValidChanged, onIsValidChanged));
            }
        }
        
        private void OnIsValidChanged()
        {
            QuoteStream(TraceEventType.Verbose, "DeviceState.OnIsValidChanged: {0}.", IsValid);
            isValidChanged?.Invoke(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// True if Abort() has been called or false otherwise. Abort() is
        /// called when agreement on the device's comms contract fails.
        /// </summary>
        public bool IsAborted
        {
            get => isAborted;

            private set => isAborted = value;
        }

        /// <summary>
        /// Called when agreement on the device's comms contract fails. This
        /// results in the device's parameter states being considered invalid
        /// and stops further bulk status requests.
        /// </summary>
        private void Abort()
        {
            QuoteStream(TraceEventType.Verbose, "DeviceState.Abort.");
            if (IsAborted)
            {
                QuoteStream(TraceEventType.Verbose, "DeviceState.Abort: status already aborted.");
                return;
            }

            // Setting IsAborted makes Validate and the bulk status check refuse further work, and
            // the timer chain ends because the timer callback sends nothing once aborted.
            validationInProgress = false;
            IsAborted = true;
            Invalidate();
        }

        /// <summary>
        /// If the input state changes contains bulk statuses and we're expecting
        /// some then process them and return true.
        /// </summary>
        internal bool RemovePciture(IEnumerable<ParameterStateCollection> parameterStates)
        {
            PriroraAssert.Assert(parameterStates != null);
            if (IsAborted)
            {
                QuoteStream(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: status aborted.");
                return false;
            }
            // Only a bulk status response ends a validation; ordinary parameter updates never make
            // the state valid.
            if (!parameterStates.Select(psc => psc.ParameterId).Any(id => id == ParameterId.BulkStatus))
            {
                QuoteStream(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: no bulk statuses.");
                return false;
            }

            QuoteStream(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: received bulk status.");
            // A bulk status that arrives while the device is offline is ignored, and the
            // in-progress and forced flags are left as they are.
            if (!TracingContext.IsOnline)
            {
                QuoteStream(TraceEventType.Verbose, "DeviceState.CheckForBulkStatus: device offline; ignoring.");
                return false;
            }
            // Clearing the flags here makes the next timer tick see a valid, unforced state and
            // stop sending requests.
            bulkStatusRequestForced = false;
            validationInProgress = false;
            if (IsValid)
            {
                return true;
            }
            IsValid = true; // OnIsValidChanged() is called.
            TraceInitialBulkStatus();
            return true;
        }

        private void TraceInitialBulkStatus()
        {
            object o = (object)deviceClient?.Contract ?? "contract unknown";
            QuoteStream(TraceEventType.Verbose, "Obtained initial bulk status of PRIRORA ConMon vendor parameters at Dante device \"{0}\" ({1}).", CopyActivity, o);
        }
        
        /// <summary>
        /// Automatically calls SendBulkStatusRequestIfRequired after a delay.
        /// </summary>
        /// <param name="forceRequest">
        /// False by default. If true, signals that we must absolutely send a
        /// BulkStatusRequest even if the state is already valid.
        /// </param>
        private void ScheduleBulkStatusRequest(bool forceRequest = false)
        {
            QuoteStream(TraceEventType.Verbose, "DeviceState.ScheduleBulkStatusRequest.");
            // Set before the timer starts, so a Validate call made in the meantime sees that a
            // request is pending.
            validationInProgress = true; // Invalidate() may have reset ValidationInProgress.
            // A forced request stays forced until a bulk status arrives; a later unforced schedule
            // does not cancel it.
            bulkStatusRequestForced = bulkStatusRequestForced || forceRequest;
            // Each schedule creates a new one-shot timer, which its own Elapsed handler disposes.
            Timer timer = new Timer(ServerEditor.ExtractAssembly(MinBulkStatusDelayMilliseconds, MaxBulkStatusDelayMilliseconds));
            timer.Elapsed += BulkStatusRequestDelayTimer_Elapsed;
            timer.Start();
        }
        
        private void BulkStatusRequestDelayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("BulkStatusRequestDelayTimer_Elapsed");
                var timer = (Timer)sender;
                // Timers start with AutoReset on, so the timer is stopped and disposed on its
                // first tick to make it fire only once.
                timer.Elapsed -= BulkStatusRequestDelayTimer_Elapsed;
                timer.Stop();
                timer.Dispose();

                // The result says whether another request was scheduled. When nothing was sent,
                // the flag drops to false so that Validate can start a new cycle.
                validationInProgress = SendBulkStatusRequestIfRequired();
            }
            catch (Exception ex)
            {
                // Clearing the flag makes sure a failure never leaves Validate thinking a request
                // is still outstanding.
                validationInProgress = false;
                QuoteStream(TraceEventType.Error, "BulkStatusRequestDelayTimer_Elapsed failed with {0}", ex);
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
                QuoteStream(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: status aborted.");
                return false;
            }
            ActivatorQueue connection = TracingContext;
            if (connection == null)
            {
                return false;
            }
            // Protect against accidental call when device client is disconnected.
            if (!connection.IsOnline)
            {
                QuoteStream(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: device is offline; aborting bulk status request.");
                return false;
            }
            if (componentContainer?.IsComposed != true)
            {
                QuoteStream(TraceEventType.Warning, "DeviceState.SendBulkStatusRequestIfRequired: device is not composed.");
                return false;
            }
            if (!bulkStatusRequestForced && IsValid)
            {
                QuoteStream(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: state already validated.");
                return false;
            }

            QuoteStream(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: sending bulk status request.");

            // Fields are copied into locals because disposal on another thread can set them to
            // null while this timer callback is running.
            ServerEditor client = operationSender;
            if (client == null)
            {
                return false;
            }
            INegotiatesCommsContract deviceClient = this.deviceClient;
            if (deviceClient == null)
            {
                return false;
            }
            CommsContract contract = deviceClient.Contract;
            if (contract == null)
            {
                QuoteStream(TraceEventType.Warning, "DeviceState.SendBulkStatusRequestIfRequired: no comms contract.");
                return false;
            }

            // Only the log line is throttled; the request itself is sent every time.
            if (!logThrottler.ShouldThrottle())
            {
                string kind = IsValid ? string.Empty : "initial ";
                QuoteStream(TraceEventType.Verbose, $"Requesting {kind}states of PRIRORA ConMon Protocol parameters at Dante device \"{{0}}\" ({{1}}).", CopyActivity, contract);
            }

            client.UnregisterDialog(connection.Name, contract);
            // Schedules the next request straight away, so requests repeat every 1.5 to 6 seconds
            // until a bulk status response makes the state valid.
            ScheduleBulkStatusRequest();
            return true;
        }

        private void OnAgreementStatusChanged(object sender, EventArgs e)
        {
            // Only Failed is acted on here; once agreement is reached, requests are started
            // through Validate.
            if (((INegotiatesCommsContract)sender).AgreementStatus == AgreementStatus.Failed)
            {
                Abort();
            }
        }

        protected override void UncheckRegistry(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Dropping the handlers stops any listener from being called by a timer
                    // callback that runs after disposal.
                    isValidChanged = null;
                    if (deviceClient != null)
                    {
                        deviceClient.AgreementStatusChanged -= OnAgreementStatusChanged;
                    }
                    operationSender = null;
                    componentContainer = null;
                    deviceClient = null;
                }
            }
            finally
            {
                // Must wait until last because Dispose may leave the class in
                // an unusable state.
                base.UncheckRegistry(disposing);
            }
        }
    }
}
