namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// The physical kind of a Blacklight port: Blacklight or XLight.
    /// </summary>
    public enum PhysicalPortMode
    {
        Blacklight,
        XLight
    }
}
