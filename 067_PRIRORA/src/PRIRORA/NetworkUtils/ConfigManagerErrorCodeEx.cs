using PRIRORA.NetworkUtils.Platform;
using System;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Maps raw WMI config manager error values onto the ConfigManagerErrorCode enum.
    /// </summary>
    public static class ConfigManagerErrorCodeEx
    {
        /// <summary>
        /// WMI/NetworkAdapterConfiguration gives this code as an unsigned integer.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static ConfigManagerErrorCode GetConfigManagerErrorCode(this uint val)
        {
            ConfigManagerErrorCode code = (ConfigManagerErrorCode)val;
            // Values with no enum member become UnknownWmiValue, so callers never see an undefined
            // enum value.
            if (Enum.IsDefined(typeof(ConfigManagerErrorCode), code))
            {
                return code;
            }

            return ConfigManagerErrorCode.UnknownWmiValue;
        }
    }
}
