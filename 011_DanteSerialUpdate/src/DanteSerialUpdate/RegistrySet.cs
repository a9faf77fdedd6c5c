namespace DanteSerialUpdate
{
  using System;
  using System.Diagnostics;
  using System.Runtime.CompilerServices;

  using PRIRORA.SerialFramework;
  using PRIRORA.Severity;
  using PRIRORA.DanteSerialUpdate;
  using DanteFacade.Browsing;
  using System.ComponentModel.Composition;

  using ConMonClient = PRIRORA.DanteDotNet.ConMon.Client;

  /// <summary>
  /// Comms driver bound to one device name; it sends through the shared handler and buffers only
  /// inbound data tagged with its own name.
  /// </summary>
  internal sealed class RegistrySet : CommsDriver
  {
    /// <summary>
    /// Serial data commands cannot be ack'd (1-to-1) over serial
    /// networking with Dante, due to the fact that it is 1-to-many.
    /// Therefore, we need an attempt count, as well as timeout
    /// (quite a large one in testing).
    /// </summary>
    public const int SubscribeDanteSerialUpdateTimeoutMillis = 10000;

    // This property should be used to read/write the field, not the field itself.
    private DeviceSubscriptionsConfiguration m_deviceSubscriptionsConfiguration = null;
    private DeviceSubscriptionsConfiguration DeviceSubscriptionsConfiguration
    {
      get { return m_deviceSubscriptionsConfiguration; }
      set { m_deviceSubscriptionsConfiguration = value; }
    }
    private readonly SerialDataBuffer                    m_outputBuffer              = new SerialDataBuffer();
    private readonly MessageHandler                      m_dante;
    private readonly ConMonClient                        m_danteConMonClient;
    private string                                       m_deviceName    = null;

    /// <summary>
    /// Private constructor used by the builder.
    /// </summary>
    /// <param name="dante">Used to send serial data to Dante device.</param>
    /// <param name="danteConMonClient">Used to get subscription requests for the target Dante device.</param>
    private RegistrySet(MessageHandler dante, ConMonClient danteConMonClient)
    {
      m_dante              = dante;
      m_danteConMonClient  = danteConMonClient;

      // Every driver listens to the same shared handler, so PublishInboundSerialData must filter
      // by device name.
      m_dante.SerialDataReceived += PublishInboundSerialData;
    }

    #region Public Properties

    private static readonly SeverityTraceSource m_trace = new SeverityTraceSource("DanteCommsDriver");

    public string     DeviceName      { get { return m_deviceName; } }
    /// <summary>
    /// Running is defined solely by holding a device name, which Open sets only after subscriptions
    /// succeed.
    /// </summary>
    public override bool IsRunning       { get { return DeviceName != null; } }

    #endregion

    #region Public Methods

    /// <summary>
    /// A new DanteCommsDriver instance is opened on demand
    /// when a Dante serial networking proxy is constructed
    /// from Dante device IP address. The owner is presumably
    /// a serial port; the DCD owns the proxy. The DCD should
    /// only be instantiated via the factory.
    /// </summary>
    /// <param name="deviceName">Encodes the specific Dante device with which to communicate.</param>
    /// <returns>True, if the DCD encapsulation was successfully opened, otherwise false.</returns>
    /// <exception cref="ArgumentException">If <paramref name="deviceName"/> is null or an empty string.</exception>
    /// <see cref="RegistrySet.AssistantCollection"/>
    public override bool Open(string deviceName)
    {
      // Null or empty names are rejected because an unnamed driver would count as not running and
      // would match no inbound data.
      if (string.IsNullOrEmpty(deviceName)) { throw new ArgumentException(deviceName); }
      // Re-opening with the same name is a no-op, so subscriptions are not configured twice.
      if ((m_deviceName == deviceName    )) { return true; }
      if (!OpenAndConfigureSubscriptions(deviceName)) { return false; }
      // The name is set only after subscriptions succeed; on failure the driver stays not running
      // and inbound data is ignored.
      m_deviceName = deviceName;
      return true;
    }
    /// <summary>
    /// Second order close. A DCD instance encapsulation should not be re-opened; use
    /// the factory to build a new DCD instance encapsulation instead.
    /// </summary>
    public override bool Close()
    {
      // Returns false when already closed, so a second Close does not deconfigure again.
      if ((DeviceName == null    )) { return false; }
      // Subscriptions are removed before the name is cleared; once the name is null, inbound data
      // no longer matches and is dropped.
      UnblacklistDevice();
      m_deviceName = null;
      // Discards buffered inbound data so a later Open does not read stale bytes.
      Flush();
      return true;
    }
    public override bool Flush()
    {
      return m_outputBuffer.Flush();
    }
    public override bool SendMessage(TxMessage txMessage)
    {
      // Sends under the current device name; if the driver is closed this passes null.
      return m_dante.SendSerialData(DeviceName, txMessage.Buffer, (uint)txMessage.Length);
    }
    #endregion

    #region Protected Methods

    protected override bool ReadData(uint numBytesToRead, byte[] dataBuffer, int timeoutSeconds = 0)
    {
      // The timeout is passed in seconds, cast to unsigned; negative values would wrap to a large
      // number.
      return m_outputBuffer.ReadData(numBytesToRead, dataBuffer, (uint)timeoutSeconds);
    }

    #endregion

    #region Serial Port Opening Implementation

    private bool OpenAndConfigureSubscriptions(string deviceName)
    {
      m_trace.TraceEvent(TraceEventType.Start, 0, "ConfigureSubscriptions({0})", deviceName);
      try
      {
        var newConfiguration = new DeviceSubscriptionsConfiguration(m_danteConMonClient, deviceName);
        // Blocks for up to 10000 ms; on timeout the configuration is discarded and the driver
        // stays closed.
        if (!newConfiguration.ConfigureAndWaitForCompletionOrTimeout(SubscribeDanteSerialUpdateTimeoutMillis))
        {
          m_trace.TraceEvent(TraceEventType.Error, 0, "ConfigureSubscriptions({0}) failed to complete in time {1}ms.", deviceName, SubscribeDanteSerialUpdateTimeoutMillis);
          return false;
        }
        // Need to wait for subscriptions before unsubscribing, so DO NOT PUT THIS IN A USING STATEMENT!
        DeviceSubscriptionsConfiguration = newConfiguration;

        m_trace.TraceEvent(TraceEventType.Information, 0, "ConfigureSubscriptions({0}) completed successfully.", deviceName);
        return true;
      }
      finally
      {
        // Runs on both success and failure, so every Start trace is paired with a Stop.
        m_trace.TraceEvent(TraceEventType.Stop, 0, "ConfigureSubscriptions");
      }
    }
    /// <summary>
    /// Used to remove Dante subscriptions.
    /// </summary>
    private bool UnblacklistDevice()
    {
      // Nothing to undo when subscriptions were never configured.
      if ((DeviceSubscriptionsConfiguration == null)) { return false; }
      return DeviceSubscriptionsConfiguration.DeconfigureAndWaitForCompletionOrTimeout(SubscribeDanteSerialUpdateTimeoutMillis);
    }
    private void PublishInboundSerialData(object sender, SerialDataEventArgs e)
    {
      // If the Dante device names do not match, we cannot treat the serial
      // data as our own. Our Dante device is only subscribed to OUR device
      // name, but now and then another device forwards on inbound serial
      // data from its own device name, if its attached serial device sends
      // us inbound serial data. This would simply flood all Dante comms
      // drivers talking to devices with serial comms attached, so is a
      // on-demand serial data driver filter.
      if (e.DeviceName == DeviceName)
      {
        // Only data tagged with this driver's device name reaches the read buffer.
        m_outputBuffer.WriteData(e.Data);
      }
      else
      {
        m_trace.TraceEvent(TraceEventType.Warning, 0, "Device name mismatch: received data from \"{0}\", our device is \"{1}\".", e.DeviceName, DeviceName);
      }
    }

    #endregion

    #region Dante Comms Driver Factory

    /// <summary>
    /// Shared MEF export, so every importer reuses one driver dictionary and at most one driver per
    /// device name.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class AssistantCollection
    {
      [ImportingConstructor]
      private AssistantCollection(MessageHandler dante)
      {
        m_dante = dante;
      }
      public RegistrySet GenerateDialog(ConMonClient danteConMonClient, Device dante)
      {
        // We must use device name as driver dictionary key
        //   because - as is typical in multi-threaded app -
        //   MessagingGateway has two Device instances in a
        //   brief window between which a Dante device has
        //   been removed and subsequently re-discovered.
        string driverKey = dante.Name;
        // The lock covers the filter setup, lookup, open and insert, so two callers cannot both
        // build a driver for the same name.
        lock (m_drivers)
        {
          // Inbound relaying for the device must be enabled first; otherwise no data would ever
          // reach the driver.
          if (!PackageOptions.ExtractActivity(dante))
          {
            m_trace.TraceEvent(TraceEventType.Error, 0, "BuildCommsDriver({0}) failed: configuration of serial data filtering failed.", driverKey);
            return null;
          }
          // Comms driver only create on demand.
          RegistrySet driver;
          if (m_drivers.TryGetValue(driverKey, out driver))
          {
            // A closed cached driver is re-opened rather than replaced, keeping the same instance
            // for its owners.
            if (driver.IsRunning)
            {
              m_trace.TraceEvent(TraceEventType.Information, 0, "BuildCommsDriver({0}): use existing driver.", driverKey);
            }
            else if (driver.Open(driverKey))
            {
              m_trace.TraceEvent(TraceEventType.Information, 0, "BuildCommsDriver({0}): re-opened existing driver.", driverKey);
            }
            else
            {
              m_trace.TraceEvent(TraceEventType.Error, 0, "BuildCommsDriver({0}) failed: could not re-open existing driver.", driverKey);
              return null;
            }
            return driver;
          }
          driver = new RegistrySet(m_dante, danteConMonClient);
          if (driver.Open(driverKey))
          {
            m_trace.TraceEvent(TraceEventType.Information, 0, "BuildCommsDriver({0}): opened new driver.", driverKey);
          }
          else
          {
            m_trace.TraceEvent(TraceEventType.Error, 0, "BuildCommsDriver({0}) failed: could not open a new driver.", driverKey);
            m_dante.SerialDataReceived -= driver.PublishInboundSerialData;
            return null;
          }
          // Only drivers that opened successfully are cached, so a failed attempt is retried from
          // scratch next time.
          m_drivers[driverKey] = driver;
          return driver;
        }
      }
      private readonly System.Collections.Generic.Dictionary<string, RegistrySet> m_drivers = new System.Collections.Generic.Dictionary<string, RegistrySet>();
      // Provides access to MessagingGateway, which is used by DanteDeviceProxy to send serial data
      // and by DanteCommsDriver to subscribe on demand.
      private readonly MessageHandler m_dante;
    }

    #endregion
  }
}
