/*
 * Caches identity data read from a device over a Connection: an ident word, a tile type and a
 * software version. Assigning a different Connection clears these values and reads them again
 * through the Commands extensions. The constructor stores the extractor, assigns the connection
 * (which triggers that read), and only then sends the init command. OpenAndInitConnection
 * separately opens and flushes a new Connection before it is handed to a proxy.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.ExceptionServices;
using PRIRORA.TempestSerialProtocol;

namespace PRIRORA.SerialUpdate
{
    public class DeviceProxy
    {
        private readonly IExtractsSoftwareVersion softwareVersionExtractor;

        public DeviceProxy(Connection connection, IExtractsSoftwareVersion softwareVersionExtractor)
        {
            // The extractor must be set before Connection is assigned, because that assignment
            // reads the software version through it.
            this.softwareVersionExtractor = softwareVersionExtractor;
            Connection = connection;
            InitDevice();
        }

        /// <summary>
        /// Returns null with a message naming deviceId if Open or Flush fails. Otherwise
        /// errorString is empty.
        /// </summary>
        public static Connection OpenAndInitConnection(string deviceId, PRIRORA.SerialFramework.CommsDriver commsDriver, out string errorString)
        {
            var connection = new Connection(deviceId, commsDriver);
            if (!connection.Open())
            {
                errorString = "Device ID " + deviceId + " unable to open connection";
                return null;
            }

            if (!connection.Flush())
            {
                errorString = "Device ID " + deviceId + " unable to flush connection";
                return null;
            }
            errorString = string.Empty;
            return connection;
        }

        private Connection connection;
        public Connection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                // Assigning the same reference again does not trigger another hardware read.
                if (connection == value)
                {
                    return;
                }
                connection = value;
                HandleConnectionChanged();
            }
        }

        protected virtual void HandleConnectionChanged()
        {
            SetPropertiesFromHardware();
        }

        public virtual bool HasDevice
        {
            get
            {
                // Both values start at zero after ResetProperties, so any read failure before
                // TileType is set leaves HasDevice false.
                return DeviceIdent != default(int)
                       && TileType != default(int);
            }
        }

        public virtual string DeviceId
        {
            get
            {
                return string.Empty;
            }
        }

        private ushort deviceIdent;
        public ushort DeviceIdent
        {
            get
            {
                return deviceIdent;
            }
            private set
            {
                deviceIdent = value;
            }
        }

        private int tileType;
        public int TileType
        {
            get
            {
                return tileType;
            }
            private set
            {
                tileType = value;
            }
        }

        private uint softwareVersionOnHardware;
        public uint SoftwareVersionOnHardware
        {
            get
            {
                return softwareVersionOnHardware;
            }
            private set
            {
                softwareVersionOnHardware = value;
            }
        }

        private bool serialPropertiesRead;
        public bool SerialPropertiesRead
        {
            get
            {
                return serialPropertiesRead;
            }
            private set
            {
                serialPropertiesRead = value;
            }
        }

        public bool InitDevice()
        {
            var connection = Connection;
            return connection != null && connection.InitDevice();
        }

        private void ResetProperties()
        {
            DeviceIdent = 0;
            TileType = 0;
            SoftwareVersionOnHardware = 0;
            SerialPropertiesRead = false;
        }

        private void SetPropertiesFromHardware()
        {
            ResetProperties();
            var connection = Connection;
            if (connection == null)
            {
                return;
            }

            ushort deviceId;
            // GetIsDeviceId is attempted at most twice: the first failure takes tries to 1, and
            // the second takes it to 0 and returns.
            var tries = (byte) 2;
            while (!connection.GetIsDeviceId(out deviceId))
            {
                tries--;
                if (tries == 0)
                {
                    return;
                }
            }

            DeviceIdent = deviceId;

            //Get tile type
            int deviceInfo;
            // Each later read stops at the first failure and leaves the remaining properties at
            // zero. SerialPropertiesRead becomes true only when all three reads succeed.
            if (!connection.GetDeviceInformation(out deviceInfo))
            {
                return;
            }
            TileType = deviceInfo;

            uint swver;
            if (!connection.GetSoftwareVersion(softwareVersionExtractor, out swver))
            {
                return;
            }
            SoftwareVersionOnHardware = swver;
            SerialPropertiesRead = true;
        }

        public virtual string DeviceSummary
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual bool SendDiagnosticData(byte[] data, out List<string> statusStrings)
        {
            var connection = Connection;
            if (connection == null)
            {
                statusStrings = new List<string> {"No connection."};
                return false;
            }

            // Returns true whenever a connection exists, even if the returned log reports that the
            // send failed.
            statusStrings = connection.SendAndConfirmRawData(data);
            return true;
        }

    }

    public static class Extensions
    {
        public static SerialPort GetPortByRemoteDeviceId(this IEnumerable<SerialPort> ports, string deviceId)
        {
            // Returns the first port whose proxy reports this DeviceId, or null if none does.
            return ports.FirstOrDefault(p => p.DeviceProxy.DeviceId == deviceId);
        }
    }
}
