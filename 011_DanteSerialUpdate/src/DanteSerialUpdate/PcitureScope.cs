/*
 * MEF-shared manager that opens serial ports to Dante devices on demand. It tracks whether a
 * ConMon client is available through the provider's ClientChanged event and raises
 * HasDanteClientChanged when that flips. ReplaceGroup reuses an existing port by device name or,
 * after a compatibility check, calls OpenPortToDevice, which checks the blacklist, the client, the
 * comms driver factory, the proxy build and the proxy connection in turn, mapping each failure to
 * a ToolbarInfo. Only a fully connected proxy yields a SerialPort, which is then added to the
 * ports store.
 */
namespace DanteSerialUpdate
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel.Composition;
  using System.Diagnostics;

  using DanteFacade.Browsing;
  using PRIRORA.SerialUpdate;
  
  using MessagingGateway = PRIRORA.SerialUpdate.SerialPortsStore;
  using ConMonClient = PRIRORA.DanteDotNet.ConMon.Client;
  using PRIRORA.Severity;

  /// <summary>
  /// Serial port device manager. Uses CTE-style consumption of
  /// <c>MessageGateway</c>, while exporting a plain instance
  /// object to MEF, to be exported into a serial update.exe
  /// plugin, <c>AddInView</c>, then used by an Add-In director.
  /// </summary>
  [Export]
  [PartCreationPolicy(CreationPolicy.Shared)]
  internal sealed class PcitureScope : RemoteSerialDevicesManager
  {
    #region MEF

    /// <summary>
    /// MEF calls this constructor; until the first ClientChanged event the client field stays null,
    /// so OpenPortToDevice returns NoConMonClient.
    /// </summary>
    [ImportingConstructor]
    private PcitureScope(PRIRORA.DanteSerialUpdate.IProvidesConMonClient danteConMonClient) : base(new MessagingGateway())
    {
      danteConMonClient.ClientChanged += RecordDanteClientChange;
    }
    /// <summary>
    /// MEF fills field imports after the constructor runs, so this factory cannot be used inside
    /// it.
    /// </summary>
    [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
    private RegistrySet.AssistantCollection m_danteDriverFactory;

    [Import]
    private PRIRORA.DanteSerialUpdate.IChecksDeviceCompatibility m_danteCompatibility;

    #endregion

    #region Construction

    /// <summary>
    /// Static field initializers run before this body, so the trace source already exists when its
    /// switch level is set.
    /// </summary>
    static PcitureScope()
    {
      m_traceSource.Switch.Level = SourceLevels.Warning;
    }
    private static readonly SeverityTraceSource m_traceSource = new SeverityTraceSource("DanteSerialUpdate.DanteSerialDevicesManager");

    #endregion

    #region Public Properties

    public bool HasDanteClient
    {
      get { return m_hasDanteClient; }
      // Setting the same value is a no-op, so the change event fires only when availability
      // actually flips.
      private set
      {
        if (m_hasDanteClient == value) { return; }
        m_hasDanteClient = value;
        InitPortsStore();
      }
    }

    public event EventHandler HasDanteClientChanged;

    #endregion

    #region Private Methods

    private void InitPortsStore()
    {
      // Copying the delegate first means a handler removed between the null check and the call
      // cannot cause a null invocation.
      var hasDanteClient = HasDanteClientChanged;
      if (hasDanteClient != null) { hasDanteClient(this, EventArgs.Empty); }
    }
    /// <summary>
    /// Gets the port on which the specified Dante device is
    /// exposed - a <c>SerialPort</c> instance is always
    /// constructed when a valid port is opened, at which
    /// point the <c>CurrentState</c> then switches to
    /// <c>Opened_Valid</c>.
    /// </summary>
    /// <param name="danteDevice">Dante device with serial channel(port).</param>
    /// <param name="openIfUnopened">If port does not exist yet for Dante device, open one.</param>
    /// <returns>Dante device port instance.</returns>
    public SerialPort PublishOutline(Device danteDevice, bool openIfUnopened = true)
    {
      // Ports are keyed by device name, so a port opened for an earlier Device instance with the
      // same name is found here.
      var port = SerialPortsStore.Ports.GetPortByRemoteDeviceId(danteDevice.Name);
      if (port == null && openIfUnopened)
      {
        // The result code is dropped; on any failure the port stays null, so the caller sees only
        // null.
        OpenPortToDevice(danteDevice, out port);
      }
      return port;
    }
    
    #endregion

    #region Device Blacklisting

    /// <summary>
    /// Remember that the specified (device poked its
    /// serial data channel/port with a stick and it
    /// wasn't happy, yo?). Now, we have code NOT to
    /// bother the device with further serial comms,
    /// whilst the component is running, especially
    /// since its SDK is socks.
    /// </summary>
    /// <param name="danteDevice">Please, don't bother this one!</param>
    private void BlacklistDevice(Device danteDevice)
    {
      // Locking the set guards both writers and readers; adding a name twice leaves one entry.
      lock (m_blacklist)
      {
        m_blacklist.Add(danteDevice.Name);
      }
    }
    private bool IsDeviceBlacklisted(Device danteDevice)
    {
      lock (m_blacklist)
      {
        return m_blacklist.Contains(danteDevice.Name);
      }
    }
    private readonly HashSet<string> m_blacklist = new HashSet<string>();

    #endregion

    #region Open A Port For A Remote Device

    /// <summary>
    /// On every failure newSerialPort stays null and the matching ToolbarInfo is returned; only the
    /// DeviceReady path creates a port and adds it to the store.
    /// </summary>
    private ToolbarInfo OpenPortToDevice(Device dante, out SerialPort newSerialPort)
    {
      newSerialPort = null;
      if (IsDeviceBlacklisted(dante))
      {
        m_traceSource.TraceEvent(TraceEventType.Information, 0, "OpenPortToDevice failed: {0} has previously been blacklisted.", dante.Name);
        return ToolbarInfo.DeviceIsBlacklisted;
      }
      if (m_danteConMonClient == null)
      {
        m_traceSource.TraceEvent(TraceEventType.Warning, 0, "OpenPortToDevice failed: ConMon client is not ready.");
        return ToolbarInfo.NoConMonClient;
      }
      var driver = m_danteDriverFactory.GenerateDialog(m_danteConMonClient, dante);
      if (driver == null)
      {
        m_traceSource.TraceEvent(TraceEventType.Error, 0, "OpenPortToDevice failed: could not build comms driver for {0}.", dante.Name);
        return ToolbarInfo.FailedToInitialiseCommsDriver;
      }
      string error;
      var danteProxy = PackageSite.OpenAndInitConnection(dante, driver, out error);
      if (danteProxy == null)
      {
        m_traceSource.TraceEvent(TraceEventType.Error, 0, "OpenPortToDevice failed: could not build Dante device proxy for {0}: {1}.", dante.Name, error);
        return ToolbarInfo.FailedToBuildProxy;
      }
      // A proxy without a device splits two ways: serial properties were read but were invalid
      // (ProxyFailedToConnect), or nothing arrived in time (ProxyTimedOut).
      if (!danteProxy.HasDevice)
      {
        if (danteProxy.SerialPropertiesRead)
        {
          m_traceSource.TraceEvent(TraceEventType.Error, 0, "OpenPortToDevice failed: {0} reported invalid properties (within timeout), so proxy failed to connect.", dante.Name);
          return ToolbarInfo.ProxyFailedToConnect;
        }
        m_traceSource.TraceEvent(TraceEventType.Warning, 0, "OpenPortToDevice failed: proxy timed-out connecting to {0}.", dante.Name);
        return ToolbarInfo.ProxyTimedOut;
      }
      m_traceSource.TraceEvent(TraceEventType.Information, 0, "OpenPortToDevice constructed new proxy: {0}.", danteProxy.DeviceSummary);
      newSerialPort = new SerialPort(danteProxy);
      SerialPortsStore.AddPort(newSerialPort);
      m_traceSource.TraceEvent(TraceEventType.Information, 0, "OpenPortToDevice opened new serial port with new proxy for {0}.", dante.Name);

      return ToolbarInfo.DeviceReady;
    }

    #endregion

    #region Factory For Device Ports

    /// <summary>
    /// An existing port is reused without a compatibility check; otherwise a port is opened only
    /// for a Compatible verdict, and any other verdict becomes a reason with a null port.
    /// </summary>
    public NetworkDesigner ReplaceGroup(Device dante)
    {
      var port = SerialPortsStore.Ports.GetPortByRemoteDeviceId(dante.Name);
      if (port != null)
      {
        // already exists - allow it to be reused
        return new NetworkDesigner(port, ToolbarInfo.DeviceReady);
      }

      var compatibility = m_danteCompatibility.CheckDeviceCompatibility(dante, 1500);
      if (compatibility == PRIRORA.DanteSerialUpdate.CompatibilityResult.Compatible)
      {
        SerialPort newPort;
        var ret = OpenPortToDevice(dante, out newPort);
        return new NetworkDesigner(newPort, ret);
      }
      return new NetworkDesigner(null, CastToToolbarReason(compatibility));
    }
    /// <summary>
    /// Maps the three named incompatibility results; every other value falls through to Unknown.
    /// </summary>
    private static ToolbarInfo CastToToolbarReason(PRIRORA.DanteSerialUpdate.CompatibilityResult compatibility)
    {
      switch (compatibility)
      {
        case PRIRORA.DanteSerialUpdate.CompatibilityResult.Unsupported                   : return ToolbarInfo.UnsupportedSoftwareVersion;
        case PRIRORA.DanteSerialUpdate.CompatibilityResult.InvalidDeviceCommsContract    : return ToolbarInfo.InvalidDeviceCommsContract;
        case PRIRORA.DanteSerialUpdate.CompatibilityResult.InvalidDeviceComponent        : return ToolbarInfo.InvalidDeviceComponent;
        default                                                                      : return ToolbarInfo.Unknown;
      }
    }

    #region Dante Client Reacquisition

    private void RecordDanteClientChange(ConMonClient client)
    {
      m_danteConMonClient = client;
      HasDanteClient = m_danteConMonClient != null;
    }
    /// <summary>
    /// Reads the current client from the sender, which must be an IProvidesConMonClient or the cast
    /// throws.
    /// </summary>
    private void RecordDanteClientChange(object sender, EventArgs e)
    {
      RecordDanteClientChange(((PRIRORA.DanteSerialUpdate.IProvidesConMonClient)sender).ConMonClient);
    }
    private ConMonClient m_danteConMonClient = null;
    private bool m_hasDanteClient;

    #endregion

    /// <summary>
    /// Immutable result of ReplaceGroup; across all of its paths, SerialPort is non-null exactly
    /// when PortOpenResult is DeviceReady.
    /// </summary>
    public class NetworkDesigner
    {
      private readonly SerialPort                m_port;
      private readonly ToolbarInfo m_portOpenResult;
      public NetworkDesigner(SerialPort port, ToolbarInfo portOpenResult)
      {
        m_port              = port;
        m_portOpenResult    = portOpenResult;
      }

      public SerialPort                SerialPort      { get { return m_port; } }
      public ToolbarInfo PortOpenResult  { get { return m_portOpenResult; } }
    }

    #endregion
  }
}
