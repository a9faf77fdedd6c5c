namespace PRIRORA.TempestDante.IODevice.ViewModels
{
    /// <summary>
    /// Two channels handled together as one pair.
    /// </summary>
    public interface IChannelPairVm
    {
        IChannelVm First { get; }

        IChannelVm Second { get; }

        /// <summary>
        /// Gets a value indicating whether channels pair is enabled
        /// </summary>
        bool Enabled { get; }
    }
}
