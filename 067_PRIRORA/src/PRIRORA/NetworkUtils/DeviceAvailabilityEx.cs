/*
 * Converts raw unsigned short availability codes into DeviceAvailablity enum values through one
 * extension method.
 */
using PRIRORA.NetworkUtils.Platform;
using System;

namespace PRIRORA.NetworkUtils
{
    public static class DeviceAvailabilityEx
    {
        /// <summary>
        /// Values with no enum member become InvalidOrUndefined.
        /// </summary>
        public static DeviceAvailablity GetDeviceAvailablity(this ushort val)
        {
            DeviceAvailablity availability = (DeviceAvailablity)val;
            // The cast never fails on its own, so this check decides: a value with no matching
            // member falls through.
            if (Enum.IsDefined(typeof(DeviceAvailablity), availability))
            {
                return availability;
            }

            return DeviceAvailablity.InvalidOrUndefined;
        }
    }
}
