/*
 * Wraps a browsed network device as a DeviceProxy over a serial protocol connection. Build opens
 * and initializes the connection first and returns null, with an error message, if that fails. The
 * proxy identifies itself by the device's Name.
 */
using System;
using PRIRORA.SerialUpdate;
using PRIRORA.TempestSerialProtocol;
using DanteFacade.Browsing;
using PRIRORA.SerialFramework;
using Connection = PRIRORA.TempestSerialProtocol.Connection;

namespace DanteSerialUpdate
{
    class DanteDeviceProxy : DeviceProxy
    {
        private DanteDeviceProxy(Device device, Connection connection)
            : base(connection, softwareVersionExtractor)
        {
            this.browsingDevice = device;
        }

        private readonly Device browsingDevice;

        /// <summary>
        /// One stateless extractor instance is shared by all proxies and passed to the base
        /// constructor.
        /// </summary>
        private static readonly IExtractsSoftwareVersion softwareVersionExtractor = new UIntSoftwareVersionExtractor();

        public static DanteDeviceProxy Build(Device device, DanteCommsDriver driver, out string errorMessage)
        {
            Connection connection = OpenAndInitConnection(device.Name, driver, out errorMessage);
            if (null == connection)
            {
                return null;
            }

            return new DanteDeviceProxy(device, connection);
        }

        /// <summary>
        /// <see cref="DanteFacade.Browsing.Device"/> that this <see cref="DeviceProxy"/> represents.  
        /// </summary>
        public Device BrowsingDevice { get => this.browsingDevice; }
        public override string DeviceId => BrowsingDevice.Name;
        /// <summary>
        /// For example, an ident of 255 and a tile type of 16 give "Ident [0xFF], Type [0x10]",
        /// printed as uppercase hex.
        /// </summary>
        public override string DeviceSummary => $"{BrowsingDevice.Name}, Ident [0x{DeviceIdent:X}], Type [0x{this.TileType:X}], Ver [{this.SoftwareVersionOnHardware}]";
        public override string ToString() => this.browsingDevice.Name;
    }
}
