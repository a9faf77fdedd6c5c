namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Settings that carry the capabilities of the device they were taken from.
    /// </summary>
    public interface IHasCapabilities
    {
        Capabilities Capabilities { get; set; }
    }
}
