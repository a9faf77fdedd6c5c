namespace PRIRORA.IODevice
{
    /// <summary>
    /// The hardware side of a redundancy controller: how many redundancy statuses the device
    /// reports and how many states it takes, where the primary and secondary port of a logical
    /// port sit in the state vector, and the call that sends the states to it.
    /// </summary>
    public interface IAppliesRedundancyToHardware
    {
        int NumReportedStatuses { get; }

        int NumSettableStates { get; }

        /// <summary>
        /// False when the hardware sets redundancy per group, with no secondary index.
        /// </summary>
        bool SetsRedundancyInPairs { get; }

        PrimarySecondaryPortIndicesPair GetPrimarySecondaryPortIndicesPair(int index);

        void ApplyRedundantStatesToHardware(bool[] states);
    }
}
