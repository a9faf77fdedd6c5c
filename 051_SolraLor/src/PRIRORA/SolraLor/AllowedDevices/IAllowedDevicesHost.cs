namespace PRIRORA.SolraLor.AllowedDevices
{
    /// <summary>
    /// Specifies functionality used by the <see cref="AllowedDevicesDatabase"/> used fortranslating a <see cref="Address"/> to a <see cref="HostID"/>.
    /// </summary>
    public interface IAllowedDevicesHost
    {
        /// <summary>
        /// Null means the host is unknown, and the database then treats the address as
        /// unrestricted.
        /// </summary>
        string GetDeviceName(HostID hostId);

        /// <summary>
        /// Translates a <see cref="Address"/> to a <see cref="RestrictedChannelId"/>.
        /// </summary>
        /// <returns>The <see cref="RestrictedChannelId"/> for <paramref name="address"/>, or <see cref="RestrictedChannelId.Invalid"/> if one could not be determined.</returns>
        RestrictedChannelId GetRestrictedChannelId(Address address);
    }
}
