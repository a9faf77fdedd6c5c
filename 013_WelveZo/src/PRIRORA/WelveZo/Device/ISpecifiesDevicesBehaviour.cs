namespace PRIRORA.WelveZo.Device
{
    public interface ISpecifiesDevicesBehaviour
    {
        /// <summary>
        /// Tells whether buffering instructions is available.
        /// </summary>
        bool AllowsOfflineChanges { get; }
    }
}
