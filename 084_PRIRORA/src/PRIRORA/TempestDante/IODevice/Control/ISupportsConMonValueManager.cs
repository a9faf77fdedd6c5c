namespace PRIRORA.TempestDante.IODevice.Control
{
    /// <summary>
    /// Provides access to the ConMonValueManager support.
    /// </summary>
    public interface ISupportsConMonValueManager
    {
        /// <summary>
        /// The ConMon paramater value manager supports setting and verification of parameters at the ConMon (device) level.
        /// The manager provides monitoring capabilities for the purposes of determining and managing outstanding requests.
        /// </summary>
        IConMonValueManager ConMonValueManager { set; get; }
    }
}
