namespace PRIRORA.WelveZo
{
    /// <summary>
    /// The status code for a SetResult.
    /// </summary>
    /// <remarks>
    /// Additional status codes may be added in the future.
    /// </remarks>
    [Annotations.OriginalFeature]
    public enum ResultCode
    {
        /// <summary>
        /// Request was successful.
        /// </summary>
        Ok = 0,
        /// <summary>
        /// Alias that shares value 0 with Ok, so the two cannot be told apart at run time.
        /// Enum.ToString or Enum.GetName may return either name, so compare codes by value, never
        /// by name. New codes need their own numbers.
        /// </summary>
        Success = Ok,

        /// <summary>
        /// Parameter ID in the request was invalid.
        /// </summary>
        BadParameterId = 1,

        /// <summary>
        /// Protocol version of the request was not supported by the device.
        /// (Equal or greater major version.)
        /// </summary>
        BadVersion = 2,

        /// <summary>
        /// Specified channel number was invalid.
        /// </summary>
        BadChannel = 3,

        /// <summary>
        /// Value in the request was not valid for this device.
        /// </summary>
        BadValue = 4,

        /// <summary>
        /// Value in the request was outside the allowed range.
        /// </summary>
        BadRange = 5,

        /// <summary>
        /// Parameter exists but is not enabled by the user.
        /// </summary>
        Disabled = 6,

        /// <summary>
        /// The device is protected and cannot be changed.
        /// </summary>
        DeviceProtected = 7
    }
}
