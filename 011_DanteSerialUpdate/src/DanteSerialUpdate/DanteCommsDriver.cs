/*
 * Bridges a serial-style CommsDriver to a networked device over a shared MessageHandler. The
 * nested, container-shared Factory keeps one driver per device name and reuses or re-opens it on
 * later requests. Each driver subscribes to the handler's SerialDataReceived event in its
 * constructor, keeps only events for its own device name, and queues their bytes in a
 * SerialDataBuffer that ReadData drains. Open must succeed before sends and reads make sense,
 * because it sets up the device subscriptions and records the name. Close reverses this.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.Severity;
using PRIRORA.SerialFramework;
using PRIRORA.UtilsLib;

namespace DanteSerialUpdate
{
    /// <summary>
    /// A <see cref="CommsDriver"/> implementation over-the-network, based on  <see cref="SerialDataFiltering"/>.  
    /// </summary>
    internal sealed class DanteCommsDriver : CommsDriver
    {
        /// <summary>
        /// Static factory instance.  This class in-fact implements a singleton pattern.  
        /// </summary>
        [PartCreationPolicy(CreationPolicy.Shared)]
        [Export]
        public sealed class Factory
        {
            /// <summary>
            /// Constructor.  
            /// </summary>
            /// <param name="serialDataFiltering">See comment on <c>serialDataFiltering</c> parameter of <see cref="DanteCommsDriver"/> constructor.  </param>
            [ImportingConstructor]
            private Factory(MessageHandler serialDataFiltering)
            {
                // The same handler is given to every driver this factory builds, so all drivers
                // share one event source.
                this.serialDataFiltering = serialDataFiltering;
            }

            /// <summary>
            /// Build a new <see cref="DanteCommsDriver"/>, given a <see cref="Client"/>, and a <see cref="Device"/>.  
            /// </summary>
            /// <param name="conMonClient">The <see cref="Client"/> with which <c>device</c> is going to communicate over.  </param>
            /// <param name="device">The <see cref="Device"/> with which the <see cref="DanteCommsDriver"/> object would communicate with.  </param>
            /// <returns>A newly constructed comms driver.  </returns>
            public DanteCommsDriver BuildCommsDriver(Client conMonClient, Device device)
            {
                string deviceName = device.Name;
                // Serializes builds so two callers for the same name cannot both create, open and
                // register a driver.
                lock (this.commsDrivers)
                {
                    // The inbound filter subscription runs on every build, including when an
                    // existing driver is reused, and any failure stops the build before the
                    // dictionary is touched.
                    if (!InboundSerialDataFilter.Subscribe(device))
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "BuildCommsDriver({0}) failed: configuration of serial data filtering failed.", deviceName);
                        return null;
                    }
                    if (this.commsDrivers.TryGetValue(deviceName, out var result))
                    {
                        // A cached driver whose Close was called has a null name, so it is
                        // re-opened here rather than replaced.
                        if (result.IsRunning)
                        {
                            trace.TraceEvent(TraceEventType.Information, 0, "BuildCommsDriver({0}): use existing driver.", deviceName);
                        }
                        else if (result.Open(deviceName))
                        {
                            trace.TraceEvent(TraceEventType.Information, 0, "BuildCommsDriver({0}): re-opened existing driver.", deviceName);
                        }
                        else
                        {
                            trace.TraceEvent(TraceEventType.Error, 0, "BuildCommsDriver({0}) failed: could not re-open existing driver.", deviceName);
                            return null;
                        }
                        return result;
                    }
                    result = new DanteCommsDriver(this.serialDataFiltering, conMonClient);
                    if (result.Open(deviceName))
                    {
                        trace.TraceEvent(TraceEventType.Information, 0, "BuildCommsDriver({0}): opened new driver.", deviceName);
                    }
                    else
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "BuildCommsDriver({0}) failed: could not open a new driver.", deviceName);
                        // The constructor already hooked the driver to the shared handler.
                        // Unhooking it stops the discarded driver from receiving every later data
                        // event.
                        this.serialDataFiltering.SerialDataReceived -= result.OnSerialDataReceived;
                        return null;
                    }

                    // Only a driver that opened successfully is cached, so a failed name gets a
                    // fresh driver on the next attempt.
                    this.commsDrivers[deviceName] = result;
                    return result;
                }
            }

            private readonly MessageHandler serialDataFiltering;
            /// <summary>
            /// Keyed by the device's Name, the same string later passed to Open.
            /// </summary>
            private readonly Dictionary<string /* device ID */, DanteCommsDriver> commsDrivers = new Dictionary<string, DanteCommsDriver>();
        }

        private DanteCommsDriver(
            MessageHandler serialDataFiltering, 
            Client conMonClient)
        {
            this.serialDataFiltering = serialDataFiltering;
            this.conMonClient = conMonClient;
            // The driver is subscribed from construction, before Open. Until then its name is
            // null, so incoming events fail the name check and are dropped.
            this.serialDataFiltering.SerialDataReceived += OnSerialDataReceived;
        }

        /// <summary>
        /// Timeout, in milliseconds, allowed for configuring and deconfiguring the device subscriptions.  
        /// </summary>
        public const int ConfigurationTimeoutMilliseconds = 10000;

        private readonly MessageHandler serialDataFiltering;
        private readonly Client conMonClient;
        /// <summary>
        /// Written by the data event handler, drained by ReadData, and flushed by Close.
        /// </summary>
        private readonly SerialDataBuffer serialDataBuffer = new SerialDataBuffer();
        private string deviceName;
        private DeviceSubscriptionsConfiguration deviceSubscriptionsConfiguration;

        private DeviceSubscriptionsConfiguration DeviceSubscriptionsConfiguration { get => this.deviceSubscriptionsConfiguration; set => this.deviceSubscriptionsConfiguration = value; }
        public string DeviceName { get => this.deviceName; }
        /// <summary>
        /// A driver counts as running exactly when Open has recorded a device name.
        /// </summary>
        public override bool IsRunning => this.DeviceName != null;

        public override bool Open(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                throw new ArgumentException(deviceName);
            }
            // Re-opening on the same name returns at once without setting up the subscriptions
            // again.
            if (this.deviceName == deviceName)
            {
                return true;
            }

            // The name is recorded only after the subscriptions succeed, so a failed Open leaves
            // IsRunning as it was.
            if (!ConfigureSubscriptions(deviceName))
            {
                return false;
            }

            this.deviceName = deviceName;
            return true;
        }

        public override bool Close()
        {
            if (this.DeviceName == null)
            {
                return false;
            }

            // The result of tearing down the subscriptions is ignored, so Close still returns true
            // if that times out.
            DeconfigureSubscriptions();
            // The name is cleared before the flush, so data arriving afterwards fails the name
            // check instead of refilling the buffer that was just emptied.
            this.deviceName = null;
            Flush();
            return true;
        }

        public override bool Flush()
        {
            return this.serialDataBuffer.Flush();
        }

        public override bool SendMessage(TxMessage txMessage)
        {
            // Sends to whichever device name is currently open. The length is narrowed to the uint
            // the handler expects.
            return this.serialDataFiltering.SendSerialData(DeviceName, txMessage.Buffer, (uint)txMessage.Length);
        }

        /// <summary>
        /// The seconds value is cast to uint and passed straight through, so the default of 0
        /// reaches the buffer unchanged.
        /// </summary>
        protected override bool ReadData(uint numBytesToRead, byte[] dataBuffer, int timeoutSeconds = 0) =>
            this.serialDataBuffer.ReadData(numBytesToRead, dataBuffer, (uint)timeoutSeconds);

        private bool ConfigureSubscriptions(string deviceName)
        {
            trace.TraceEvent(TraceEventType.Start, 0, "ConfigureSubscriptions({0})", deviceName);

            try
            {
                // A new configuration object is built on every call. It is stored only if it
                // completes within 10000 ms, so a timed-out attempt leaves any earlier
                // configuration in place.
                DeviceSubscriptionsConfiguration configuration = new DeviceSubscriptionsConfiguration(this.conMonClient, deviceName);
                if (!configuration.ConfigureAndWaitForCompletionOrTimeout(ConfigurationTimeoutMilliseconds))
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "ConfigureSubscriptions({0}) failed to complete in time {1}ms.", deviceName, ConfigurationTimeoutMilliseconds);
                    return false;
                }

                DeviceSubscriptionsConfiguration = configuration;
                trace.TraceEvent(TraceEventType.Information, 0, "ConfigureSubscriptions({0}) completed successfully.", deviceName);
                return true;
            }
            finally
            {
                // Placed in finally so every Start trace gets a matching Stop, even when
                // configuration throws.
                trace.TraceEvent(TraceEventType.Stop, 0, "ConfigureSubscriptions");
            }
        }

        private bool DeconfigureSubscriptions()
        {
            // Returns false when Open never succeeded. Otherwise the result is true only if the
            // deconfiguration finishes within the same 10000 ms limit.
            if (null == DeviceSubscriptionsConfiguration)
            {
                return false;
            }
            return DeviceSubscriptionsConfiguration?.DeconfigureAndWaitForCompletionOrTimeout(ConfigurationTimeoutMilliseconds) == true;
        }

        private void OnSerialDataReceived(object sender, SerialDataEventArgs e)
        {
            // Every driver hears every device's data through the shared handler, so this name
            // check is what routes bytes to the right buffer.
            if (e.DeviceName != DeviceName)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "Device name mismatch: received data from \"{0}\", our device is \"{1}\".", e.DeviceName, DeviceName);
                return;
            }

            this.serialDataBuffer.WriteData(e.Data);
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteCommsDriver");
    }
}
