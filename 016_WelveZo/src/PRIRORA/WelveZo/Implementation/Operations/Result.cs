namespace PRIRORA.WelveZo.Implementation.Operations
{
    public enum Result
    {
        /// <summary>
        /// None is the result when the operation is not a ParameterOperation.
        /// </summary>
        None,
        Get,
        Set,
        Update,
        // We determined that the checksum we received was incorrect
		BadChecksum,
        // We have received data that isn't in a valid format
		DataAssumedCorrupt,
        UnhandledResultCode,
        UndefinedParameter,		
        UnsupportedProtocolVersion
    }
}
