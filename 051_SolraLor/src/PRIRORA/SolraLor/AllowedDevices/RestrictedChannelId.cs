namespace PRIRORA.SolraLor.AllowedDevices
{
    /// <summary>
    /// A restricted channel identifier, a combination of <see cref="RestrictedChannelType"/> and a channel number. Intended to be an immutable/readonly value-type.
    /// </summary>
    public struct RestrictedChannelId
    {
        #region State
        /// <summary>
        /// The fields are readonly, so a value cannot be changed after construction.
        /// </summary>
        private readonly RestrictedChannelType m_type;
        private readonly int m_number;
        #endregion State

        #region Constructor
        public RestrictedChannelId(RestrictedChannelType type, int number)
        {
            this.m_type = type;
            this.m_number = number;
        }
        #endregion Constructor

        #region Constant Fields
        /// <summary>
        /// Unknown is 0, so default(RestrictedChannelId) has the same fields and compares equal to
        /// Invalid.
        /// </summary>
        public static readonly RestrictedChannelId Invalid = new RestrictedChannelId(RestrictedChannelType.Unknown, 0);
        #endregion

        #region Properties
        public RestrictedChannelType Type => this.m_type;

        public int Number => this.m_number;
        #endregion
    }
}
