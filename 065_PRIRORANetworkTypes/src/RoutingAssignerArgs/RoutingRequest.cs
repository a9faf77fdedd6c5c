namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    /// <summary>
    /// Every Routing request is received in a RoutingUX prepare, but there each is mandatorily sub-typed by a kind of Operation
    /// depending on the routing request. Start, Refresh and Remove have an Operation; Route and Stop are for Passive connections
    /// so they don't need Operations to be sent (and therefore are never sub-typed).
    /// </summary>
    public enum RoutingRequest
    {
        Start,
        Refresh,
        Remove,

        /// <summary>
        /// Route and Stop come last because they carry no Operation.
        /// </summary>
        Route,
        Stop     
    }

    /// <summary>
    /// How a subject set was chosen: one item, a range or a selection.
    /// </summary>
    public enum SubjectStyle
    {
        NotSet,
        Single,
        Range,
        Selection
    }
}
