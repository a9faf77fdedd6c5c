namespace PRIRORA.SolraLor.Tagging
{
    /// <summary>
    /// Looks up global tags.
    /// </summary>
    public interface ILooksUpGlobalTags
    {
        /// <summary>
        /// Gets a global tag by its unique identifier.
        /// </summary>
        /// <param name="uid">The unique identifier.</param>
        /// <returns>The matching global tag.</returns>
        GlobalTag GetByUid(int uid);
    }
}
