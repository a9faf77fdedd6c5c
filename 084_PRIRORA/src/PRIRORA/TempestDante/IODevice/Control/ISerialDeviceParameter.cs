namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    /// Describes a DeviceParameter that supports a SerialConnection protocol.
    /// </summary>
    public interface ISerialDeviceParameter
    {
        /// <summary>
        /// Registers the host of the serial connection with the DeviceParameter.
        /// </summary>
        /// <param name="serialConnectionHost"></param>
        void RegisterSerialConnectionHost(IHostsSerialConnection serialConnectionHost);

        /// <summary>
        /// Tries to refresh the parameter's value through the registered serial host; the result
        /// reports whether it succeeded.
        /// </summary>
        bool TryRefreshValueFromHost();
    }
}
