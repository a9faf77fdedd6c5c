namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// The mode a Blacklight port runs in; None is no mode.
    /// </summary>
    public enum BlacklightPortMode
    {
        None,
        Concentrator,
        BlacklightBridge,
        XLightBridge
    }
}
