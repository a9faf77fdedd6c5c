namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    /// <summary>
    /// Which side of a route an address or domain is on. None is 0, so an address with no I/O
    /// index reads as None; Both asks for sources and destinations alike.
    /// </summary>
    public enum IoStyle
    {
        None = 0,
        Source,
        Destination,
        Both
    }
}
