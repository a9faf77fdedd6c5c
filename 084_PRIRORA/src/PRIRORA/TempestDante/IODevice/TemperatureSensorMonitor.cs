/*
 * Relays temperature sensor readings to device-level notifications for the whole process.
 * RegisterTemperatureSensorDriver records which device driver owns a sensor and subscribes to that
 * sensor's Celsius parameter. When the parameter's formatted value updates, the handler looks up
 * the owner and raises DeviceTemperatureChanged with both drivers. The single instance is created
 * lazily on first access to Instance. Subscribers are stored with lock-free compare-and-swap
 * updates, so they can attach and detach from any thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.DanteStageBox;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.TempestDante.IODevice
{
    public class TemperatureSensorMonitor
    {
        #region Construction
        private TemperatureSensorMonitor()
        {
        }

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance only once, even when several
        /// threads read Instance at the same time.
        /// </summary>
        private static readonly Lazy<TemperatureSensorMonitor>
            LazyInstance =
                new Lazy<TemperatureSensorMonitor>(() => new TemperatureSensorMonitor());

        public static TemperatureSensorMonitor Instance
        {
            get { return TemperatureSensorMonitor.LazyInstance.Value; }
        }
        #endregion

        #region Public methods
        public void RegisterTemperatureSensorDriver(TemperatureSensorDriver temperatureDriver,
                                                    DanteDeviceDriver deviceDriver)
        {
            var targetParameter =
                (IntDeviceParameter)
                temperatureDriver.GetDeviceParameter<IntDeviceParameter>(TemperatureSensorParameterId.ValueInCelcius);

            // Dictionary.Add throws ArgumentException if the same sensor driver is registered
            // twice. Because this happens before the handler is attached, a failed second
            // registration does not subscribe a second time.
            this.m_deviceDriversBySensor.Add(temperatureDriver, deviceDriver);
            targetParameter.FormattedValueUpdated += this.HandleTemperatureValueUpdated;
        }
        #endregion

        #region Event Handlers

        private void HandleTemperatureValueUpdated(object sender, EventArgs eventArgs)
        {
            // Updates from any sender that is not an IntDeviceParameter hosted by a
            // TemperatureSensorDriver are ignored.
            var parameter = sender as IntDeviceParameter;

            if (parameter == null)
                return;

            var sensorDriver = parameter.Host as TemperatureSensorDriver;

            if (sensorDriver == null)
                return;

            // The indexer throws KeyNotFoundException for a sensor that was never registered.
            // Registration adds the map entry before subscribing, so a sensor reached through its
            // own subscribed parameter is found.
            DanteDeviceDriver deviceDriver = this.m_deviceDriversBySensor[sensorDriver];

            this.OnDeviceTemperatureChanged(deviceDriver, sensorDriver);
        }

        #endregion

        #region Public events
        public event EventHandler<TemperatureSensorEventArgs> DeviceTemperatureChanged
        {
            add
            {
                EventHandler<TemperatureSensorEventArgs> eventHandler = this.m_deviceTemperatureChanged;
                EventHandler<TemperatureSensorEventArgs> comparand;
                // Retry loop: combine the new handler onto the snapshot, then swap it in only if
                // no other thread changed the field meanwhile. If one did, CompareExchange returns
                // the newer value and the combine is redone on it.
                do
                {
                    comparand = eventHandler;
                    var updated =
                        (EventHandler<TemperatureSensorEventArgs>)
                        Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref this.m_deviceTemperatureChanged, updated, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler<TemperatureSensorEventArgs> eventHandler = this.m_deviceTemperatureChanged;
                EventHandler<TemperatureSensorEventArgs> comparand;
                do
                {
                    comparand = eventHandler;
                    // This is the same loop as in add; removing a handler that is not in the list
                    // leaves the delegate unchanged.
                    var updated =
                        (EventHandler<TemperatureSensorEventArgs>)
                        Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref this.m_deviceTemperatureChanged, updated, comparand);
                }
                while (eventHandler != comparand);
            }
        }
        #endregion

        #region Private methods
        private void OnDeviceTemperatureChanged(DanteDeviceDriver deviceDriver, TemperatureSensorDriver sensorDriver)
        {
            // Reading the field once means a concurrent remove cannot turn it null between the
            // test and the call.
            var handler = this.m_deviceTemperatureChanged;
            if (handler != null)
                handler(this, new TemperatureSensorEventArgs(deviceDriver, sensorDriver));
        }
        #endregion

        #region Private vars
        /// <summary>
        /// Entries are only ever added here, so registered sensor and device drivers stay
        /// referenced for the lifetime of the single instance.
        /// </summary>
        private readonly Dictionary<TemperatureSensorDriver, DanteDeviceDriver>
            m_deviceDriversBySensor =
                new Dictionary<TemperatureSensorDriver, DanteDeviceDriver>();

        private EventHandler<TemperatureSensorEventArgs> m_deviceTemperatureChanged;
        #endregion
    }
}
