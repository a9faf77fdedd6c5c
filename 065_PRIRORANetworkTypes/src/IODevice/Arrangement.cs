namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// How the sub-domains of a domain are laid out: one alone, interlaced, one after another,
    /// grouped per component, added and removed at run time, or a device's I/O grouped into input
    /// and output slots (Plural).
    /// </summary>
    public enum Arrangement
    {
        Individual,
        Interlaced,
        Sequential,
        ComponentWise,
        Dynamic,
        Plural,
    }
}
