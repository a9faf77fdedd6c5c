namespace PRIRORA.IODevice
{
    /// <summary>
    /// How a device came to be built: found on the network, or forced (from settings) without
    /// having been found.
    /// </summary>
    public enum DeviceOrigin
    {
        Detected,
        Forced,
    }
}
