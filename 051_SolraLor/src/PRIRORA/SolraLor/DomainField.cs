namespace PRIRORA.SolraLor
{
    /// <summary>
    /// The hierarchical fields of a network location.
    /// </summary>
    public enum DomainField
    {
        /// <summary>
        /// The numbers follow the hierarchy from Host down to Component and serve as DataMember
        /// Order values in INetLocatable. Renumbering changes serialised member order.
        /// </summary>
        None = 0,

        Host = 1,

        SubHost = 2,

        Slot = 3,

        Index = 4,

        Component = 5
    }
}
