/*
 * Base for managers that own a SerialPortsStore. Stop disconnects and removes every stored port.
 * RestartFpgaAtPort sends a reload-FPGA command over one port's connection and reports any failure
 * through errorString.
 */
using System;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.SerialUpdate
{
    public abstract class RemoteSerialDevicesManager
    {
        private readonly SerialPortsStore serialPortsStore;
        protected RemoteSerialDevicesManager(SerialPortsStore serialPortsStore)
        {
            this.serialPortsStore = serialPortsStore;
        }

        public static string ToHexString(int n)
        {
            return String.Format("0x{0:X}", n);
        }
        public SerialPortsStore SerialPortsStore
        {
            get { return serialPortsStore; }
        }

        public virtual void Stop()
        {
            SerialPortsStore.DropAllPorts();
        }

        /// <summary>
        /// A port whose Connection is null, as after SerialPort.Disconnect, fails here and nothing
        /// is sent.
        /// </summary>
        public virtual bool RestartFpgaAtPort(SerialPort port, out String errorString)
        {
            var connection = port.Connection;
            if (connection == null)
            {
                errorString = "Connection on port is null";
                return false;
            }
            return Commands.SendReloadFpga(connection, out errorString);
        }


    }
}
