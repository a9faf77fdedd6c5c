namespace DanteSerialUpdate
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;

  using DanteFacade.Browsing;
  using PRIRORA.DanteSerialUpdate;
  using PRIRORA.Severity;

  /// <summary>
  /// Relays serial data received by the serial data components of
  /// Dante devices to listeners, tagged with the device name.
  /// </summary>
  internal static class PackageOptions
  {
    #region Public Events

    public static event EventHandler<SerialDataEventArgs> SerialDataReceived;

    #endregion

    #region Construction/Destruction

    private static readonly SeverityTraceSource m_traceSource = new SeverityTraceSource("InboundSerialDataFilter", SourceLevels.Information);
    /// <summary>
    /// Two maps kept in step under m_lock, so a lookup works from either side and a component is
    /// never registered twice.
    /// </summary>
    private static readonly Dictionary<SerialDataStreamComponent, Device> m_dsdscLookup = new Dictionary<SerialDataStreamComponent, Device>();
    private static readonly Dictionary<Device, SerialDataStreamComponent> m_deviceLookup = new Dictionary<Device, SerialDataStreamComponent>();
    private static readonly object m_lock = new object();

    #endregion

    #region Public Methods

    public static bool ExtractActivity(Device dante)
    {
      SerialDataStreamComponent dsdsc;
      // Returns false when the device or its serial data component cannot be found.
      if (!ComponentLookup(dante, out dsdsc)) { return false; }
      lock (m_lock)
      {
        // An already registered component returns true without subscribing again, so data is not
        // relayed twice.
        if (m_dsdscLookup.ContainsKey(dsdsc)) { return true; }
        m_traceSource.TraceEvent(TraceEventType.Information, 0, "Allow incoming serial data from Dante device \"{0}\".", dante.Name);
        m_dsdscLookup[dsdsc] = dante;
        m_deviceLookup[dante] = dsdsc;
        // The subscription is made inside the lock, together with the map entries, so
        // CleanBookmark always finds and removes both.
        dsdsc.SerialDataReceived += RelayToAllListeners;
      }
      return true;
    }
    /// <summary>
    /// Uninstall serial data listeners, so the Dante serial port
    /// stops receiving serial data in response to a serial update.
    /// </summary>
    /// <param name="dante">Dante device device not to receive serial data.</param>
    public static void CleanBookmark(Device dante)
    {
      lock (m_lock)
      {
        SerialDataStreamComponent dsdsc;
        if (!m_deviceLookup.TryGetValue(dante, out dsdsc)) { return; }
        m_traceSource.TraceEvent(TraceEventType.Information, 0, "Block incoming serial data from Dante device \"{0}\".", dante.Name);
        m_dsdscLookup.Remove(dsdsc);
        m_deviceLookup.Remove(dante);
        // The handler is detached in the same locked step that removes the map entries.
        dsdsc.SerialDataReceived -= RelayToAllListeners;
      }
    }

    #endregion

    #region Non-Public Methods

    #region Component Acquisition

    /// <summary>
    /// Fill in the specified <c>SerialDataStreamComponent</c>.
    /// </summary>
    /// <param name="dante">Device holding serial data component.</param>
    /// <param name="dsdsc">Explicit serial data component to acquire, or null on failure.</param>
    /// <returns>True, if a specific serial data component was acquired, otherwise false.</returns>
    private static bool ComponentLookup(Device dante, out SerialDataStreamComponent dsdsc)
    {
      dsdsc = null;

      var danteProxy = SerialUpdateManager.Instance.MessagingGateway.GetDevice(dante);
      if (danteProxy == null) { return false; }

      var danteComponent = danteProxy.ComponentLookup.GetComponent(SerialDataStreamComponent.ComponentId);
      if (danteComponent == null) { return false; }

      // The result is null here if the component is not a SerialDataStreamComponent, and then
      // false is returned.
      dsdsc = danteComponent as SerialDataStreamComponent;
      return dsdsc != null;
    }

    #endregion

    #region Relay Functionality

    private static void RelayToAllListeners(object sender, EventArgs e)
    {
      var dsdsc = (SerialDataStreamComponent)sender;

      Device dante;
      lock (m_lock)
      {
        // Data from components that are no longer registered is dropped; the event is raised
        // outside the lock.
        if (!m_dsdscLookup.TryGetValue(dsdsc, out dante)) { return; }
      }

      var data = dsdsc.LastReceivedSerialData;
      // An event with no stored data is ignored.
      if (data == null) { return; }

      var sc = SerialDataReceived;
      // The sender is null; listeners tell sources apart by the device name in the event args.
      if (sc != null) { sc(null, new SerialDataEventArgs(dante.Name, data)); }
    }

    #endregion

    #endregion
  }
}
