namespace DanteFacade
{
    /// <summary>
    /// The ranges of a device's Dante channels that a client works on; All takes every channel.
    /// </summary>
    public sealed class DanteChannelRanges
    {
        public static readonly DanteChannelRanges All = new DanteChannelRanges();

        private DanteChannelRanges()
        {
        }
    }
}
