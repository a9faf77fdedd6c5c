namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// How the sub-domains of a domain are laid out: one alone, interlaced, one after another,
    /// grouped per component, or added and removed at run time.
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
