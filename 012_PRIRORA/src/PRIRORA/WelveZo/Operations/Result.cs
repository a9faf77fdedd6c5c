namespace PRIRORA.WelveZo.Operations
{
    /// <summary>
    /// Describes the kind or outcome of an operation.
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// Values 1 to 3 name the kind of operation. Values 4 and 5 report failures.
        /// </summary>
        None = 0,

        Get = 1,

        Set = 2,

        Update = 3,

        /// <summary>
        /// The checksum of the received data did not match.
        /// </summary>
        BadChecksum = 4,

        /// <summary>
        /// The remote device returned a result code that is not handled.
        /// </summary>
        UnhandledResultCode = 5,
    }
}
