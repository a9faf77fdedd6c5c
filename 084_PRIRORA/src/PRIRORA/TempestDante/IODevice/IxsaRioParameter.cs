/*
 * Wraps a list of device parameters as one component control, where a received state counts only
 * once every parameter has accepted it. The constructor copies the parameters, sets their enabled
 * and read-only state, subscribes to their read-only changes and installs itself as value manager
 * on those that support one. Integration, online and contract-validity changes each rerun
 * DisplayConfiguration, so the parameters follow the current enabling rule. Disposal unsubscribes
 * from every parameter and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
  /// <summary>
  /// A device component control that is a wrapper for a ixsaRio parameter.
  /// </summary>
  public class IxsaRioParameter : IxsaRioComponent, IConMonValueManager
  {
    private readonly List<DeviceParameter> m_deviceParameters;
    private bool m_show;
    private static readonly TraceSource ms_trace = new SeverityTraceSource("TempestDante.IODevice.IxsaRioParameter", SourceLevels.Warning);

    public IxsaRioParameter(ComponentId id, IEnumerable<DeviceParameter> deviceParameters, VersionedActionHistory versionedActionHistory) : base(id, versionedActionHistory)
    {
      PriroraAssert.Assert(id != null);
      PriroraAssert.Assert(deviceParameters != null);
      PriroraAssert.Assert(versionedActionHistory != null);

      // ToList makes a separate list, so ClearDeviceParameters can later empty it without touching
      // the caller's sequence.
      m_deviceParameters = deviceParameters.ToList();

      PriroraAssert.Assert(PriroraAssert.ForAll(deviceParameters, deviceParameter => deviceParameter != null));

      // This runs before the IsReadOnlyChanged handlers are attached, so the initial read-only
      // setting cannot reach OnIsReadOnlyChanged and drop a requested state.
      DisplayConfiguration();

      foreach (DeviceParameter deviceParameter in m_deviceParameters)
      {
        deviceParameter.IsReadOnlyChanged += OnIsReadOnlyChanged;
      }

      foreach (ISupportsConMonValueManager control in m_deviceParameters.OfType<ISupportsConMonValueManager>())
      {
        control.ConMonValueManager = this;
      }
    }

    protected override Owner LocalHostAsOwner
    {
      get { return LocalHostOwnership.Instance.BuildOwner(); }
    }

    protected override void HandleIntegrated()
    {
      base.HandleIntegrated();

      DisplayConfiguration();
    }

    private void DisplayConfiguration()
    {
      // A parameter is editable when the contract is valid, or when the device is offline and
      // offline changes are allowed; for example, online with an invalid contract gives enabled
      // false and readOnly true.
      bool enabled = IsContractuallyValid || (!IsOnline && AllowsOfflineChanges);
      bool readOnly = !enabled;
      foreach (DeviceParameter deviceParameter in m_deviceParameters)
      {
        deviceParameter.IsEnabled  = enabled;
        deviceParameter.UpdateReadOnly(this, readOnly, true);
      }
    }

    /// <summary>
    /// Parameters are tried in list order, and the first rejection triggers SynchroniseState and
    /// returns false, so later parameters never see that state. With an empty list the state is
    /// accepted and true is returned.
    /// </summary>
    protected override bool HandleLastReceivedStateChanged(object lastReceivedState, bool isStateFromBulkStatus)
    {
      ms_trace.TraceEvent(TraceEventType.Verbose, 0, "{0}: {1} (Value = {2}).", "HandleLastReceivedStateChanged", this, lastReceivedState);

      ms_trace.TraceEvent(TraceEventType.Verbose, 0, "{0}: Checking against {1} DeviceParameter(s).", "HandleLastReceivedStateChanged", m_deviceParameters.Count);

      foreach (DeviceParameter deviceParameter in m_deviceParameters)
      {
        if (deviceParameter.ProcessNativeValue(lastReceivedState, isStateFromBulkStatus) == false)
        {
          bool synchronisationAlreadyAttempted = SynchroniseState();

          ms_trace.TraceEvent(TraceEventType.Information, 0,
                              "Received state of {0} for {1} has been rejected by {2}; sync {3} been attempted.",
                              lastReceivedState, this, deviceParameter, synchronisationAlreadyAttempted ? "has" : "has not");

          return false;
        }
      }

      ms_trace.TraceEvent(TraceEventType.Verbose, 0, "{0}: New value accepted by DeviceParameter(s).", "HandleLastReceivedStateChanged");

      // A state accepted by all parameters makes any pending requested state follow it.
      if (LastRequestedState != null)
      {
        SynchroniseRequestedStateToReceivedState();
      }

      return true;
    }

    protected override void HandleReceivedResultCode(ResultCode resultCode, object receivedState)
    {
      string message = String.Format("{0} received {1} with \"{2}\"", this, resultCode, receivedState ?? "null");

      object lastRequestedState = LastRequestedState;
      // The object comparison is by reference, so an error is logged whenever a request is pending
      // and is not the same instance as the received state; otherwise only a warning is logged.
      if (lastRequestedState != null && lastRequestedState != receivedState)
      {
        ms_trace.TraceEvent(TraceEventType.Error, 0, "{0} ({1}).", message, "last requested state " + lastRequestedState);
      }
      else
      {
        ms_trace.TraceEvent(TraceEventType.Warning, 0, message);
      }
    }

    private void ShowDeployment()
    {
      // Showing needs a composition context, an online device and a valid contract; the
      // configuration is redisplayed on every change of these conditions, since the enabled
      // state also depends on them.
      m_show = CompositionContext != null && IsOnline && IsContractuallyValid;
      DisplayConfiguration();
    }

    protected override void HandleIsContractuallyValidChanged()
    {
      base.HandleIsContractuallyValidChanged();

      ShowDeployment();
    }

    protected override void HandleIsOnlineChanged()
    {
      base.HandleIsOnlineChanged();

      ShowDeployment();
    }

    private void ClearDeviceParameters()
    {
      // The list is locked for both unsubscribing and clearing, so both steps happen under one
      // lock.
      lock (m_deviceParameters)
      {
        foreach (DeviceParameter deviceParameter in m_deviceParameters)
        {
          deviceParameter.IsReadOnlyChanged -= OnIsReadOnlyChanged;
        }

        m_deviceParameters.Clear();
      }
    }

    /// <summary>
    /// If one of the contained <see cref="DeviceParameter"/>s becomes read-only, any changes
    /// to the value of this control would make no sense, so we need to drop the requested
    /// state so it doesn't interfere with subsequent behaviour.
    /// </summary>
    /// <param name="sender">the sending <see cref="DeviceParameter"/>.</param>
    /// <param name="e"><see cref="EventArgs"/> that contains the event data.</param>
    private void OnIsReadOnlyChanged(object sender, EventArgs e)
    {
      // The cast relies on this handler being attached only to the DeviceParameters subscribed in
      // the constructor.
      var deviceParameter = (DeviceParameter) sender;
      if (deviceParameter.IsReadOnly)
      {
        DropRequestedState();
      }
    }

    public override string ToString()
    {
      return String.Format("PRIRORA ConMon I/O device component [{0}] @ {1}", Id, CompositionContext);
    }

    protected override void Dispose(bool disposing)
    {
      try
      {
        // Parameters are released only on explicit disposal, and the finally block ensures the
        // base disposal runs even if clearing throws.
        if (disposing)
        {
          ClearDeviceParameters();
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    #region IConMonValueManager

    bool IConMonValueManager.ShouldApplyReceivedState(object controlId)
    {
      // Every received state is applied, whatever control id is given.
      return true;
    }

    int? IConMonValueManager.LastRequestThreadId
    {
      // Each of these interface members forwards to the base implementation of the same name.
      get { return base.LastRequestThreadId; }
    }

    int? IConMonValueManager.ReceivedStateDependencyThreadId
    {
      get { return base.ReceivedStateDependencyThreadId; }
    }

    bool IConMonValueManager.GetLastReceivedState<T>(out T lastReceivedState)
    {
      return base.GetLastReceivedState(out lastReceivedState);
    }

    bool IConMonValueManager.RequestSetState(object parameterId, bool displayed, bool overlap)
    {
      return base.RequestSetState(parameterId, displayed, overlap);
    }
    #endregion
  }
}
