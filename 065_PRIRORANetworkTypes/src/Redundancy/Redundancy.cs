namespace PRIRORA.NetworkTypes.Redundancy
{
    /// <summary>
    /// Whether a resource of a redundant pair is the one carrying the signal.
    /// </summary>
    public enum RedundancyStatus
    {
        Standby,
        Active,
    }

    /// <summary>
    /// Signal lock of a port.
    /// </summary>
    public enum PortLock
    {
        Off,
        On,
    }

    /// <summary>
    /// The redundancy of a component: whether it is enabled and which role it has now.
    /// </summary>
    public struct Redundancy
    {
        public Redundancy(bool isEnabled, RedundancyStatus redundancyStatus)
        {
            IsEnabled = isEnabled;
            RedundancyStatus = redundancyStatus;
        }

        public bool IsEnabled { get; }

        public RedundancyStatus RedundancyStatus { get; }
    }

    public static class RedundancyStatusExtensions
    {
        public static bool IsActive(this RedundancyStatus redundancyStatus) => redundancyStatus == RedundancyStatus.Active;

        public static RedundancyStatus ToRedundancyStatus(this bool isActive) => isActive ? RedundancyStatus.Active : RedundancyStatus.Standby;
    }
}
