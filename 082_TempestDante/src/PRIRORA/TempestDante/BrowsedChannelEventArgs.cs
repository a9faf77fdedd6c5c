namespace PRIRORA.TempestDante
{
    /// <summary>
    /// Carries the single channel whose connection labels may have changed; the channel may be null
    /// if the raiser passes null.
    /// </summary>
    public class BrowsedChannelEventArgs : System.EventArgs
    {
        #region Constructor(s)

        /// <summary>
        /// Initializes instances of this type with the specified parameters.
        /// </summary>
        /// <param name="channel">The affected channel.</param>
        public BrowsedChannelEventArgs(DanteFacade.Browsing.Channel channel)
        {
            // Stored as given; no null check is made.
            m_channel = channel;
        }

        #endregion Constructor(s)

        #region Properties

        /// <summary>
        /// Gets the affected channel.
        /// </summary>
        public DanteFacade.Browsing.Channel Channel { get { return m_channel; } }

        #endregion Properties

        #region Fields

        /// <summary>
        /// Stores the property value for this.Channel;
        /// </summary>
        private readonly DanteFacade.Browsing.Channel m_channel;

        #endregion Fields
    }
}
