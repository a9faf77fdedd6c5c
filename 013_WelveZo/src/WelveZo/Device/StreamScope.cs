using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
  /// <summary>Implements <see cref="IValidatesState" />.</summary>
  internal sealed class StreamScope : NodeProvider, IValidatesState
  {
    /// <summary>Quiescence before requesting a bulk status.</summary>
    private const int BulkStatusRequestDelay = 1500;

    /// <summary>Minimum time between two successive bulk status requests.</summary>
    private const int MinimumBulkStatusRequestInterval = 6000;

    /// <summary>Validated state or not.</summary>
    private bool isValid;

    /// <summary>Reference to messenger, used to send the bulk status request.</summary>
    private ServerStack messenger;

    /// <summary>Reference to device, used to send the bulk status request.</summary>
    private MenuStack device;

    /// <summary>Reference to the comms contract, used to send the bulk status request.</summary>
    private INegotiatesCommsContract commsContractNegotiator;

    /// <summary>
    ///   True if we are awaiting a bulk status, otherwise false. Set to true when sending a bulk status
    ///   request, cleared to false when we receive a bulk status.
    /// </summary>
    private volatile bool awaitingBulkStatus;

    /// <summary>True to request the next bulk status even if we are valid, otherwise false.</summary>
    private bool forceNextRequest;

    /// <summary>Event that is notified when the result of Validate changes.</summary>
    private EventHandler isValidChanged;

    /// <summary>
    ///   True if we have aborted validation, i.e. if we will never report validated, otherwise false.
    /// </summary>
    private bool isAborted;

    /// <summary>
    ///   Controls how often we re-request bulk status if the device is unresponsive.
    /// </summary>
    private readonly ExpBackoffThrottler requestThrottler = new ExpBackoffThrottler();

    /// <summary>Initialises a new instance of the StreamScope class.</summary>
    /// <param name="messenger">
    ///   <see cref="ServerStack" /> used to send a bulk status request.
    /// </param>
    /// <param name="device">
    ///   <see cref="MenuStack" /> used to know when the device has been composed.
    /// </param>
    /// <param name="negotiator">
    ///   <see cref="INegotiatesCommsContract" /> used to know when we have a comms contract.
    /// </param>
    internal StreamScope(
      ServerStack messenger,
      MenuStack device,
      INegotiatesCommsContract negotiator)
    {
      PriroraAssert.Assert(messenger != null);
      PriroraAssert.Assert(device != null);
      PriroraAssert.Assert(negotiator != null);
      this.messenger = messenger;
      this.device = device;
      commsContractNegotiator = negotiator;
      // Aborts this state for good once the negotiator reports a failed agreement. Unsubscribed
      // when disposing, so that a live negotiator does not keep this object alive or call it after
      // disposal.
      negotiator.AgreementStatusChanged += OnAgreementStatusChanged;
    }

    /// <summary>Gets or sets a value indicating whether the monitored parameters are valid.</summary>
    public bool IsValid
    {
      get { return isValid; }

      // Raises IsValidChanged only on a real change, so that repeated writes of the same value
      // never notify observers twice.
      private set
      {
        if (isValid == value) {
          return;
        }

        isValid = value;
        OnIsValidChanged();
      }
    }

    /// <summary>
    ///   Gets a value indicating whether we are awaiting a BulkStatusResponse containing new values for
    ///   the monitored parameters.
    /// </summary>
    public bool ValidationInProgress
    {
      get { return awaitingBulkStatus; }
    }

    /// <summary>
    ///   Validates the state of the monitored parameters, requesting a new bulk status from the device if
    ///   necessary.
    /// </summary>
    /// <param name="forceValidate">Whether to force validation, even if currently valid.</param>
    /// <returns>True if we are awaiting a bulk status.</returns>
    public bool Validate(bool forceValidate = false)
    {
      OrderFunction(
        TraceEventType.Verbose,
        $"DeviceState.Validate; Forced = {forceValidate}");

      if (IsAborted) {
        OrderFunction(TraceEventType.Verbose, "DeviceState.Validate: status aborted");
        return false;
      }

      // Only one scheduled request chain runs at a time. A second call while awaiting reports true
      // and starts no second timer.
      if (awaitingBulkStatus) {
        OrderFunction(
          TraceEventType.Verbose,
          "DeviceState.Validate: already awaiting BulkStatusResponse");
        return true;
      }

      // Only a warning is logged here. Scheduling still goes ahead, and the timer handler checks
      // composition again and returns false if the device is still not composed.
      if (!device.IsComposed) {
        OrderFunction(
          TraceEventType.Warning,
          "DeviceState.Validate: device has not been composed yet, so can not validate.");
      }

      // A forced call skips this early return, so a request is scheduled even when the state is
      // already valid.
      if (!forceValidate && IsValid) {
        OrderFunction(
          TraceEventType.Verbose,
          "DeviceState.Validate: state already valid.");
        return false;
      }

      ScheduleBulkStatusRequest(forceValidate);
      return true;
    }

    /// <summary>Sets <see cref="IsValid" /> to false, returning whether it was previously true.</summary>
    /// <returns>Whether <see cref="IsValid" /> was previously true.</returns>
    public bool Invalidate()
    {
      if (!IsValid) {
        return false;
      }

      OrderFunction(TraceEventType.Verbose, "DeviceState.Invalidate.");
      // The flag is cleared after the change is raised, so any observer of IsValidChanged still
      // sees ValidationInProgress as true. A later Validate call then starts a fresh request
      // chain.
      IsValid = false;
      awaitingBulkStatus = false;
      return true;
    }

    /// <summary>Event that is notified when the result of Validate changes.</summary>
    public event EventHandler IsValidChanged
    {
      add
      {
        EventHandler a, b;
        // Lock-free add. The combined delegate is published only if the field still holds the
        // snapshot it was built from, otherwise the loop retries with the newer value.
        do {
          a = isValidChanged;
          b = (EventHandler) Delegate.Combine(a, value);
        } while (System.Threading.Interlocked.CompareExchange(ref isValidChanged, b, a) != a);
      }

      remove
      {
        EventHandler a, b;
        do {
          a = isValidChanged;
          b = (EventHandler) Delegate.Remove(a, value);
        } while (System.Threading.Interlocked.CompareExchange(ref isValidChanged, b, a) != a);
      }
    }

    /// <summary>
    ///   Notifies observers if the result of our call to Validate has changed, i.e. if
    ///   <see cref="IsValid" /> has changed.
    /// </summary>
    private void OnIsValidChanged()
    {
      OrderFunction(TraceEventType.Verbose, "DeviceState.OnIsValidChanged: {0}.", IsValid);

      // The handler is copied to a local first, so a concurrent unsubscribe cannot null it between
      // the check and the call.
      var handler = isValidChanged;
      if (handler != null) {
        handler(this, EventArgs.Empty);
      }
    }

    /// <summary>Gets a value indicating whether validation has been aborted.</summary>
    public bool IsAborted
    {
      get { return isAborted; }
      private set { isAborted = value; }
    }

    /// <summary>Aborts validation.</summary>
    private void Abort()
    {
      OrderFunction(TraceEventType.Verbose, "DeviceState.Abort.");
      if (IsAborted) {
        OrderFunction(TraceEventType.Verbose, "DeviceState.Abort: status already aborted.");
        return;
      }

      // Cleared before Invalidate, which returns early when the state is already invalid and would
      // leave the flag set.
      awaitingBulkStatus = false;
      IsAborted = true;
      Invalidate();
    }

    /// <summary>Checks for a bulk status, setting PRIRORA Conmon state from bulk status data where found.</summary>
    /// <param name="states">
    ///   one or more <see cref="ParameterStateCollection" /> containing an individual status.
    /// </param>
    /// <returns>True if successful, otherwise false.</returns>
    internal bool CopyOptions(IEnumerable<ParameterStateCollection> states)
    {
      PriroraAssert.Assert(states != null);
      if (IsAborted) {
        OrderFunction(
          TraceEventType.Verbose,
          "DeviceState.CheckForBulkStatus: status aborted.");
        return false;
      }

      // A batch counts as a bulk status only if it carries the IdentityCount parameter. Any other
      // batch leaves the awaiting state untouched.
      if (!states.Select(state => state.ParameterId).Any(id => id == ParameterId.IdentityCount)) {
        OrderFunction(
          TraceEventType.Verbose,
          "DeviceState.CheckForBulkStatus: no bulk statuses.");
        return false;
      }

      OrderFunction(
        TraceEventType.Verbose,
        "DeviceState.CheckForBulkStatus: received bulk status.");

      // Replies that arrive while offline are dropped without clearing the awaiting flags, so a
      // later request can still be sent.
      if (!TracingContext.IsOnline) {
        OrderFunction(
          TraceEventType.Verbose,
          "DeviceState.CheckForBulkStatus: device offline; ignoring.");
        return false;
      }

      // Clearing the awaiting flag makes the next timer tick (its SendBulkStatusRequestIfRequired)
      // return false when valid, so the repeat chain ends unless a force is still pending.
      forceNextRequest = false;
      awaitingBulkStatus = false;
      if (IsValid) {
        return true;
      }

      // IsValid is set only on the first bulk status after being invalid, so the initial-status
      // log is written once per validation.
      IsValid = true;
      LogInitialBulkStatus();
      return true;
    }

    private void LogInitialBulkStatus()
    {
      var contract = (object) commsContractNegotiator?.Contract ?? "contract unknown";
      var nodeName = ExitEmulator;

      OrderFunction(
        TraceEventType.Verbose,
        "Obtained initial bulk status of PRIRORA ConMon vendor parameters at Dante device \"{0}\" ({1}).",
        nodeName,
        contract);
    }

    /// <summary>Schedules a bulk status request.</summary>
    /// <param name="force">
    ///   Request the next bulk status even if we are already validated.
    /// </param>
    private void ScheduleBulkStatusRequest(bool force = false)
    {
      OrderFunction(TraceEventType.Verbose, "DeviceState.ScheduleBulkStatusRequest.");
      awaitingBulkStatus = true;
      // The flag is ORed, so a pending force survives later unforced reschedules until a bulk
      // status clears it.
      forceNextRequest |= force;
      // A new timer is created for every request, and the elapsed handler disposes of it. Its
      // interval comes from JoinEditor applied to the 1500 ms delay and the 6000 ms minimum
      // interval.
      var timer = new Timer(ServerStack.JoinEditor(BulkStatusRequestDelay, MinimumBulkStatusRequestInterval));
      timer.Elapsed += BulkStatusRequestDelayTimerElapsed;
      timer.Start();
    }

    /// <summary>Handles the BulkStatusRequestDelayTimer's Elapsed event.</summary>
    /// <param name="sender">
    ///   Event source, the timer that elapsed.
    /// </param>
    /// <param name="e">
    ///   Event data. Not used.
    /// </param>
    private void BulkStatusRequestDelayTimerElapsed(object sender, ElapsedEventArgs e)
    {
      try {
        ThreadManager.AddAndSetDebugName("BulkStatusRequestDelayTimer_Elapsed");
        var timer = (Timer) sender;
        // The handler is detached and the timer stopped before disposal, so this one-shot timer
        // cannot fire again with a stale handler.
        timer.Elapsed -= BulkStatusRequestDelayTimerElapsed;
        timer.Stop();
        timer.Dispose();
        // The result drives the repeat loop. True means a request was sent and another timer is
        // already scheduled; false ends the chain, so ValidationInProgress turns false.
        awaitingBulkStatus = SendBulkStatusRequestIfRequired();
      }
      catch (Exception f) {
        // The flag is cleared after a failure, so that a later Validate can start a new chain
        // rather than reporting that one is already in progress.
        awaitingBulkStatus = false;
        OrderFunction(
          TraceEventType.Error,
          "BulkStatusRequestDelayTimer_Elapsed failed with {0}",
          f);

        // The exception is rethrown only when the process policy is to terminate on unhandled
        // exceptions. Otherwise it is logged and swallowed, which keeps a timer thread failure
        // from killing the process.
        if (ProcessUtil.UnhandledExceptionsTerminateProcess) {
          throw;
        }
      }
      finally {
        ThreadManager.ClearDebugName();
      }
    }

    /// <summary>Sends a bulk status request if required and able to.</summary>
    /// <returns>True if a bulk status request was sent, otherwise false.</returns>
    private bool SendBulkStatusRequestIfRequired()
    {
      if (IsAborted) {
        OrderFunction(TraceEventType.Verbose, "DeviceState.SendBulkStatusRequestIfRequired: status aborted.");
        return false;
      }

      var context = TracingContext;
      if (context == null) {
        return false;
      }

      if (!context.IsOnline) {
        OrderFunction(
          TraceEventType.Verbose,
          "DeviceState.SendBulkStatusRequestIfRequired: device is offline; aborting bulk status request.");
        return false;
      }

      if (device?.IsComposed != true) {
        OrderFunction(
          TraceEventType.Warning,
          "DeviceState.SendBulkStatusRequestIfRequired: device is not composed.");
        return false;
      }

      if (!forceNextRequest && IsValid) {
        OrderFunction(
          TraceEventType.Verbose,
          "DeviceState.SendBulkStatusRequestIfRequired: state already validated.");
        return false;
      }

      OrderFunction(
        TraceEventType.Verbose,
        $"DeviceState.SendBulkStatusRequestIfRequired: sending bulk status request.");

      // The fields are copied to locals because disposal can null them from another thread while
      // this timer callback is running.
      var nodeProvider = messenger;
      if (nodeProvider == null) {
        return false;
      }

      var negotiatesCommsContract = commsContractNegotiator;
      if (negotiatesCommsContract == null) {
        return false;
      }

      var commsContract = negotiatesCommsContract.Contract;
      if (commsContract == null) {
        OrderFunction(
          TraceEventType.Warning,
          "DeviceState.SendBulkStatusRequestIfRequired: no comms contract.");
        return false;
      }

      // Only the log line is throttled. The request itself is always sent below, so an
      // unresponsive device does not flood the log on every retry.
      if (!requestThrottler.ShouldThrottle()) {
        if (IsValid) {
          OrderFunction(
            TraceEventType.Verbose,
            "Requesting states of PRIRORA ConMon Protocol parameters at Dante device \"{0}\" ({1}).",
            ExitEmulator,
            commsContract);
        }
        else {
          OrderFunction(
            TraceEventType.Verbose,
            "Requesting initial states of PRIRORA ConMon Protocol parameters at Dante device \"{0}\" ({1}).",
            ExitEmulator,
            commsContract);
        }
      }

      nodeProvider.ExtractActivity(context.Name, commsContract);
      // The next attempt is scheduled before any reply arrives. Requests therefore repeat until
      // CopyOptions records a bulk status or a guard above returns false.
      ScheduleBulkStatusRequest();
      return true;
    }

    /// <summary>
    ///   Handles a change to the AgreementStatus of the <see cref="commsContractNegotiator" />.
    /// </summary>
    /// <param name="sender">Event source, the comms contract negotiator.</param>
    /// <param name="e">Event data. Not used.</param>
    private void OnAgreementStatusChanged(object sender, EventArgs e)
    {
      // Only a Failed status aborts. Pending and Agreed are ignored, and an abort is never undone.
      if (((INegotiatesCommsContract) sender).AgreementStatus
          == AgreementStatus.Failed) {
        Abort();
      }
    }

    /// <summary>Part of the <see cref="ProviderClient.DestroyVariant" /> design pattern.</summary>
    /// <param name="disposing">
    ///   Value indicating whether the object is disposing.
    /// </param>
    protected override void SortSelection(bool disposing)
    {
      try {
        if (disposing) {
          // Observers are dropped first, so that no IsValidChanged is raised during or after
          // teardown.
          isValidChanged = null;
          if (commsContractNegotiator != null) {
            commsContractNegotiator.AgreementStatusChanged -= OnAgreementStatusChanged;
          }

          messenger = null;
          device = null;
          commsContractNegotiator = null;
        }
      }
      finally {
        base.SortSelection(disposing);
      }
    }
  }
}
