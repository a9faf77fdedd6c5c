namespace PRIRORA.SolraLor.AllowedDevices
{
    using System.ComponentModel;

    /// <summary>
    /// Represents the collection of known restricted channel types.
    /// </summary>
    public enum RestrictedChannelType
    {
        /// <summary>
        /// Unknown is 0, the default value, and backs RestrictedChannelId.Invalid. The V1
        /// translator never produces it.
        /// </summary>
        [Description(@"Unknown")]
        Unknown = 0,

        [Description(@"Audio")]
        Audio = 1,

        [Description(@"AES")]
        Aes = 2,

        [Description(@"GPIO")]
        Gpio = 3
    }
}
