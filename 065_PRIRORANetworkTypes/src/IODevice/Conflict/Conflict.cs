namespace PRIRORA.NetworkTypes.IODevice.Conflict
{
    /// <summary>
    /// What to do with a device that conflicts with the device hosted at its index.
    /// </summary>
    public enum Action
    {
        AcceptConflictingDevice,
        RejectConflictingDevice,
    }

    /// <summary>
    /// The outcome of resolving a device conflict.
    /// </summary>
    public enum Status
    {
        NoConflict,
        Validating,
        Success,
        Error,
    }
}
