namespace PRIRORA.SolraLor.Tagging
{
    /// <summary>
    /// Generates the unique ids of global tags; the registry draws each new tag's id from it.
    /// </summary>
    public interface IGeneratesGlobalTagUids : IGeneratesIntUids
    {
    }
}
