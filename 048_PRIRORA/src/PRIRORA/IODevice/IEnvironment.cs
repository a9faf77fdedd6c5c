namespace PRIRORA.IODevice
{
    /// <summary>
    /// The environment a device driver is integrated into: the services it finds there, such as
    /// the NetManager.
    /// </summary>
    public interface IEnvironment
    {
        Container Services { get; }
    }
}
