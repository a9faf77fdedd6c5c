namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Represents the propagation policy for a tag. How the tag was discovered/locked.
    /// </summary>
    public enum PropagationPolicy
    {
        /// <summary>
        /// The script owns the state of the tag. The tag allows you to alter the data.
        /// </summary>
        OwnsState = 0,

        /// <summary>
        /// The script influences the state of the tag but does not own it.
        /// </summary>
        InfluencesState = OwnsState + 1
    }
}
