/*
 * Pairs a DeviceProxy with the Connection used to reach it. The connection starts as the proxy's
 * own, Connect can replace it, and Disconnect closes it and sets it to null. RestartFpgaAtPort
 * checks for that null.
 */
using System;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.SerialUpdate
{
    public class SerialPort
    {
        private DeviceProxy deviceProxy;
        private Connection connection;


        public SerialPort(DeviceProxy deviceProxy)
        {
            this.deviceProxy = deviceProxy;
            // Reads through the DeviceProxy property, so a null deviceProxy throws here.
            Connection = DeviceProxy.Connection;
        }

        public Connection Connection
        {
            get { return connection; }
            private set { connection = value; }
        }

        /// <summary>
        ///     Provides access to the information associated with this port.
        /// </summary>
        public DeviceProxy DeviceProxy
        {
            get { return deviceProxy; }
        }


        public void Connect(Connection connection)
        {
            Connection = connection;
        }

        /// <summary>
        /// Any exception from Close is caught and logged, including the one from a null Connection
        /// after an earlier Disconnect. Connection is then set to null either way.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                Connection.Close();
            }
            catch (Exception)
            {
                Console.WriteLine("Disconnect can't close connection");
            }
            Connection = null;
        }

        /// <summary>
        /// This text will be displayed in UI elements(e.g. combo boxes).
        /// </summary>
        public override string ToString()
        {
            return DeviceProxy.ToString();
        }
    }
}
