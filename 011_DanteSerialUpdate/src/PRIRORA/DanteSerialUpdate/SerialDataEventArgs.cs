/*
 * Carries the name of the source device and the raw bytes of received serial data. The array is
 * kept as given, not copied.
 */
using System;

namespace PRIRORA.DanteSerialUpdate
{
    public class SerialDataEventArgs : EventArgs
    {
        private readonly string _deviceName;
        private readonly byte[] _data;

        public SerialDataEventArgs(string deviceName, byte[] data)
        {
            _deviceName = deviceName;
            _data = data;
        }

        public string DeviceName => _deviceName;

        public byte[] Data => _data;
    }
}
