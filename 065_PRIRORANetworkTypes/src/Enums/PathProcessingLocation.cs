namespace PRIRORA.NetworkTypes.Enums
{
    /// <summary>
    /// Where in a path a processing element sits; None is no location.
    /// </summary>
    public enum PathProcessingLocation
    {
        None,
        DynamicsSource,
        MeterSource,
        OutputDest
    }
}
