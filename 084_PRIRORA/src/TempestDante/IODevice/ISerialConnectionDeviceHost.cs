using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice
{
    /// <summary>
    /// Intended to be implemented by any <see cref="DanteDeviceDriver"/>, which will host a
    /// TftpServerSerialConnection.
    /// </summary>
    internal interface ISerialConnectionDeviceHost : IHostsSerialConnection
    {
        /// <summary>
        /// Accessors for the TFTP serial connection the driver hosts.
        /// </summary>
        SerialConnection SerialConnection { get; }

        /// <summary>
        /// Address and port are settable, so the connection target can change after construction.
        /// </summary>
        string ConnectionAddress { get; set; }

        int ConnectionPort { get; set; }

        /// <summary>
        /// Text that explains whether a connection is allowed, meant for debug output.
        /// </summary>
        string ConnectionAllowedDebugString { get; }
    }
}
