/*
 * Carries the data for a temperature change: the sensor driver that reported it and the device
 * driver it belongs to. Both references are asserted non-null at construction and exposed only
 * through read-only properties over readonly fields. TemperatureSensorMonitor creates a new
 * instance each time it raises DeviceTemperatureChanged.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    public sealed class TemperatureSensorEventArgs : EventArgs
    {
        #region Construction
        public TemperatureSensorEventArgs(DanteDeviceDriver deviceDriver, TemperatureSensorDriver sensorDriver)
        {
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
            PriroraAssert.Assert(sensorDriver != null, "sensorDriver != null");
            this.m_deviceDriver = deviceDriver;
            this.m_sensorDriver = sensorDriver;
        }
        #endregion

        #region Public properties
        public DanteDeviceDriver DeviceDriver
        {
            get { return this.m_deviceDriver; }
        }

        public TemperatureSensorDriver SensorDriver
        {
            get { return this.m_sensorDriver; }
        }
        #endregion

        #region Private vars
        private readonly DanteDeviceDriver m_deviceDriver;
        private readonly TemperatureSensorDriver m_sensorDriver;
        #endregion

    }
}
