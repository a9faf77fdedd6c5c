namespace PRIRORA.NetworkTypes.Enums
{
    /// <summary>
    /// How paths are numbered: Static keeps each path's number, Renumber numbers them afresh.
    /// </summary>
    public enum PathNumberingScheme
    {
        Static,
        Renumber
    }
}
