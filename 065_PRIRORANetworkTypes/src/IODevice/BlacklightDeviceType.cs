namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// The kind of device on a Blacklight port: concentrators, bridges and Dante HC cards; None is no device.
    /// </summary>
    public enum BlacklightDeviceType
    {
        None,
        Concentrator,
        Concentrator_fw2005,
        BlacklightBridge,
        XLightBridge,
        HCExternal,
        HCInternal,
        HcSrcExternal,
        HcSrcInternal
    }
}
