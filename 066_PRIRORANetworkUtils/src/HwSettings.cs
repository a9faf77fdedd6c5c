using System;
using System.Text;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Hardware adapter settings. This is most of what we get out of WMI/Win32_NetworkAdapter 
    /// and WMI Win32_NetworkAdapterConfiguration for a particular adapter.
    /// </summary>
    public class HwSettings
    {
        /// <summary>
        /// Returned from WMI/Win32_NetworkAdapter.
        /// </summary>
        private bool enabled;

        /// <summary>
        /// Returned from WMI/Win32_NetworkAdapter.
        /// </summary>
        private UInt32 lastErrorCode;

        /// <summary>
        /// Returned from WMI/Win32_NetworkAdapter.
        /// </summary>
        private ConfigManagerErrorCode configManagerErrCode;

        /// <summary>
        /// Returned from WMI/Win32_NetworkAdapter.
        /// </summary>
        private ConnStatus mediaConnectionStatus;

        /// <summary>
        /// Returned from WMI/Win32_NetworkAdapter.
        /// </summary>
        private string macAddress;

        /// <summary>
        /// Returned from WMI/Win32_NetworkAdapter.
        /// </summary>
        private string netConnectionId;

        /// <summary>
        /// Returned from WMI/Win32_NetworkAdapter.
        /// </summary>
        private string description;

        /// <summary>
        /// Returned from WMI/Win32_NetworkAdapter.
        /// </summary>
        private string pnpDeviceId;

        /// <summary>
        /// Returned from WMI/Win32_NetworkAdapter.
        /// </summary>
        private string errorDescription;

        /// <summary>
        /// Returned from WMI/Win32_NetworkAdapter.
        /// </summary>
        private DeviceAvailablity availability;

        /// <summary>
        /// Status as a string.
        /// </summary>
        private string deviceStatusStr;

        /// <summary>
        /// Initializes a new instance of the <see cref="HwSettings"/> class.
        /// </summary>
        public HwSettings()
        {
            // Strings start empty rather than null, so GetHashCode and ToString work on a fresh
            // instance.
            this.Enabled = false;
            this.LastErrorCode = 0;
            this.ConfigManagerErrCode = ConfigManagerErrorCode.Unset;
            this.MediaConnectionStatus = ConnStatus.OtherUnknown;
            this.MacAddress = "";
            this.NetConnectionId = "";
            this.Description = "";
            this.PnpDeviceId = "";
            this.ErrorDescription = "";
            this.Availability = DeviceAvailablity.NotSet;
            this.DeviceStatusStr = "";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HwSettings"/> class just copies from another object.
        /// </summary>
        /// <param name="other">HwSettings to copy.</param>
        public HwSettings(HwSettings other)
        {
            // This is a member-by-member copy. The strings are shared, which does no harm because
            // strings are immutable.
            this.Enabled = other.Enabled;
            this.LastErrorCode = other.LastErrorCode;
            this.ConfigManagerErrCode = other.ConfigManagerErrCode;
            this.MediaConnectionStatus = other.MediaConnectionStatus;
            this.MacAddress = other.MacAddress;
            this.NetConnectionId = other.NetConnectionId;
            this.Description = other.Description;
            this.PnpDeviceId = other.PnpDeviceId;
            this.ErrorDescription = other.ErrorDescription;
            this.Availability = other.Availability;
            this.DeviceStatusStr = other.DeviceStatusStr;
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the device is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }

            set
            {
                enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the last error code.
        /// </summary>
        public UInt32 LastErrorCode
        {
            get
            {
                return lastErrorCode;
            }

            set
            {
                lastErrorCode = value;
            }
        }

        /// <summary>
        /// Gets or sets the config manager error code.
        /// </summary>
        public ConfigManagerErrorCode ConfigManagerErrCode
        {
            get
            {
                return configManagerErrCode;
            }

            set
            {
                configManagerErrCode = value;
            }
        }

        /// <summary>
        /// Gets or sets the media connection status.
        /// </summary>
        public ConnStatus MediaConnectionStatus
        {
            get
            {
                return mediaConnectionStatus;
            }

            set
            {
                mediaConnectionStatus = value;
            }
        }

        /// <summary>
        /// Gets the media connection status as a bool.
        /// </summary>
        public bool BoolMediaConnectionStatus
        {
            get
            {
                // Only Connected counts as true. Connecting, authenticating and every other status
                // count as false.
                return this.MediaConnectionStatus == ConnStatus.Connected;
            }
        }

        /// <summary>
        /// Gets or sets the MAC address.
        /// </summary>
        public string MacAddress
        {
            get
            {
                return macAddress;
            }

            set
            {
                macAddress = value;
            }
        }

        /// <summary>
        /// Gets or sets the net connection id.
        /// </summary>
        public string NetConnectionId
        {
            get
            {
                return netConnectionId;
            }

            set
            {
                netConnectionId = value;
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }

            set
            {
                description = value;
            }
        }

        /// <summary>
        /// Gets or sets the pnp device id.
        /// </summary>
        public string PnpDeviceId
        {
            get
            {
                return pnpDeviceId;
            }

            set
            {
                pnpDeviceId = value;
            }
        }

        /// <summary>
        /// Gets or sets the error description.
        /// </summary>
        public string ErrorDescription
        {
            get
            {
                return errorDescription;
            }

            set
            {
                errorDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets the device availability.
        /// </summary>
        public DeviceAvailablity Availability
        {
            get
            {
                return availability;
            }

            set
            {
                availability = value;
            }
        }

        /// <summary>
        /// Gets or sets the device status string.
        /// </summary>
        public string DeviceStatusStr
        {
            get
            {
                return deviceStatusStr;
            }

            set
            {
                deviceStatusStr = value;
            }
        }

        /// <summary>
        /// Two settings are equal only when every field matches and the runtime types are the same,
        /// so a subclass never equals its base class.
        /// </summary>
        public bool Equals(HwSettings other)
        {
            if (other == null)
            {
                return false;
            }

            // Rejects derived types so that equality stays symmetric.
            if (other.GetType() != this.GetType())
            {
                return false;
            }

            return Object.Equals(this.Enabled, other.Enabled) &&
                    Object.Equals(this.LastErrorCode, other.LastErrorCode) &&
                    Object.Equals(this.ConfigManagerErrCode, other.ConfigManagerErrCode) &&
                    Object.Equals(this.MediaConnectionStatus, other.MediaConnectionStatus) &&
                    Object.Equals(this.MacAddress, other.MacAddress) &&
                    Object.Equals(this.NetConnectionId, other.NetConnectionId) &&
                    Object.Equals(this.Description, other.Description) &&
                    Object.Equals(this.PnpDeviceId, other.PnpDeviceId) &&
                    Object.Equals(this.ErrorDescription, other.ErrorDescription) &&
                    Object.Equals(this.Availability, other.Availability) &&
                    Object.Equals(this.DeviceStatusStr, other.DeviceStatusStr);
        }

        public override bool Equals(object other)
        {
            if (Object.ReferenceEquals(other, this))
            {
                return true;
            }

            return this.Equals(other as HwSettings);
        }

        /// <summary>
        /// Hashes only PnpDeviceId and Description, which equal objects always share. This throws
        /// if either one is null.
        /// </summary>
        public override int GetHashCode()
        {
            int result = this.PnpDeviceId.GetHashCode();
            // With result r, this computes 18r + hash(Description). Overflow wraps, since the code
            // is unchecked by default.
            return result + (result * 17 + this.Description.GetHashCode());
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // Each field is written on its own line for console display. The text starts with a
            // newline.
            builder.AppendFormat("\nEnabled: {0}\n\r", this.Enabled);
            builder.AppendFormat("LastErrorCode: {0}\n\r", this.LastErrorCode);
            builder.AppendFormat("ConfigManagerErrCode: {0}\n\r", this.ConfigManagerErrCode);
            builder.AppendFormat("MediaConnectionStatus: {0}\n\r", this.MediaConnectionStatus);
            builder.AppendFormat("MacAddress: {0}\n\r", this.MacAddress);
            builder.AppendFormat("NetConnectionId: \"{0}\"\n\r", this.NetConnectionId);
            builder.AppendFormat("Description: \"{0}\"\n\r", this.Description);
            builder.AppendFormat("PnpDeviceId: \"{0}\"\n\r", this.PnpDeviceId);
            builder.AppendFormat("ErrorDescription: \"{0}\"\n\r", this.ErrorDescription);
            builder.AppendFormat("Availability: {0}\n\r", this.Availability);
            builder.AppendFormat("DeviceStatusStr: \"{0}\"\n\r", this.DeviceStatusStr);
            return builder.ToString();
        }
    }
}
