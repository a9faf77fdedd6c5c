namespace PRIRORA.SolraLor
{
    /// <summary>
    /// The state of the <see cref="Domain"/>'s <see cref="Index"/> within a specific <see cref="NetInterface"/>.
    /// </summary>
    public enum NetworkStatus
    {
        /// <summary>
        /// The network status is unknown => no network detail is provided to the user.
        /// </summary>
        Unknown,

        /// <summary>
        /// A signal was <b>expected</b> but <b>not received</b>.
        /// </summary>
        Offline,

        /// <summary>
        /// A signal was <b>expected</b> and <b>received</b>.
        /// </summary>
        Online
    }
}
