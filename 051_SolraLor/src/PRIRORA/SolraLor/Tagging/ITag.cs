namespace PRIRORA.SolraLor.Tagging
{
    /// <summary>
    /// A named tag with a value.
    /// </summary>
    public interface ITag
    {
        /// <summary>
        /// The tag name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The tag value.
        /// </summary>
        string Value { get; }
    }
}
