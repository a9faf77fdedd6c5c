using System;
using System.Text;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Hardware state for one adapter. Value equality covers every field, so any change in a
    /// reported field counts as a difference.
    /// </summary>
    public class HwSettings
    {
        private bool enabled;
        private uint lastErrorCode;
        private ConfigManagerErrorCode configManagerErrCode;
        private ConnStatus mediaConnectionStatus;
        private string macAddress;
        private string netConnectionId;
        private string description;
        private string pnpDeviceId;
        private DeviceAvailablity availability;
        private string errorDescription;
        private string deviceStatusStr;

        /// <summary>
        /// The defaults mark each value as not yet read. Strings are set to empty rather than null
        /// so that GetHashCode and ToString do not fail.
        /// </summary>
        public HwSettings()
        {
            Enabled = false;
            LastErrorCode = 0;
            ConfigManagerErrCode = ConfigManagerErrorCode.Unset;
            MediaConnectionStatus = ConnStatus.OtherUnknown;
            MacAddress = "";
            NetConnectionId = "";
            Description = "";
            PnpDeviceId = "";
            ErrorDescription = "";
            Availability = DeviceAvailablity.NotSet;
            DeviceStatusStr = "";
        }

        /// <summary>
        /// A field-by-field copy. All the fields are value types or strings, so the copy shares no
        /// mutable state with other.
        /// </summary>
        public HwSettings(HwSettings other)
        {
            Enabled = other.Enabled;
            LastErrorCode = other.LastErrorCode;
            ConfigManagerErrCode = other.ConfigManagerErrCode;
            MediaConnectionStatus = other.MediaConnectionStatus;
            MacAddress = other.MacAddress;
            NetConnectionId = other.NetConnectionId;
            Description = other.Description;
            PnpDeviceId = other.PnpDeviceId;
            ErrorDescription = other.ErrorDescription;
            Availability = other.Availability;
            DeviceStatusStr = other.DeviceStatusStr;
        }

        /// <summary>
        /// Adapter admin state
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Error code returned by adapter driver
        /// </summary>
        public uint LastErrorCode
        {
            get { return lastErrorCode; }
            set { lastErrorCode = value; }
        }

        /// <summary>
        /// Device state - checked on every diag cycle
        /// </summary>
        public ConfigManagerErrorCode ConfigManagerErrCode
        {
            get { return configManagerErrCode; }
            set { configManagerErrCode = value; }
        }

        /// <summary>
        /// Physical medium link state - checked on every diag cycle
        /// </summary>
        public ConnStatus MediaConnectionStatus
        {
            get { return mediaConnectionStatus; }
            set { mediaConnectionStatus = value; }
        }

        /// <summary>
        /// Physical medium link connection state in bool form
        /// </summary>
        public bool BoolMediaConnectionStatus
        {
            // Only Connected counts as true. Authentication states and the others all give false.
            get { return MediaConnectionStatus == ConnStatus.Connected; }
        }

        /// <summary>
        /// Network adapter mac address
        /// </summary>
        public string MacAddress
        {
            get { return macAddress; }
            set { macAddress = value; }
        }

        /// <summary>
        /// Network adapter connection name. Will contain 
        /// adapter name under Windows.
        /// </summary>
        public string NetConnectionId
        {
            get { return netConnectionId; }
            set { netConnectionId = value; }
        }

        /// <summary>
        /// Description for this network adapter
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Plug and play device ID
        /// </summary>
        public string PnpDeviceId
        {
            get { return pnpDeviceId; }
            set { pnpDeviceId = value; }
        }

        /// <summary>
        /// Error description of last error
        /// </summary>
        public string ErrorDescription
        {
            get { return errorDescription; }
            set { errorDescription = value; }
        }

        /// <summary>
        /// Availability of the network adapter
        /// </summary>
        public DeviceAvailablity Availability
        {
            get { return availability; }
            set { availability = value; }
        }

        /// <summary>
        /// A better description of the device availability.
        /// </summary>
        public String DeviceStatusStr
        {
            get { return deviceStatusStr; }
            set { deviceStatusStr = value; }
        }

        /// <summary>
        /// Equals override, tests for equality
        /// </summary>
        /// <param name="other">An other adapter instance</param>
        /// <returns>True if equals</returns>
        public bool Equals(HwSettings other)
        {
            if (other == null)
                return false;
            // An exact type match is required, so a derived instance never equals a base instance.
            if (other.GetType() != GetType())
                return false;
            return Object.Equals(Enabled, other.Enabled) &&
                Object.Equals(LastErrorCode, other.LastErrorCode) &&
                Object.Equals(ConfigManagerErrCode, other.ConfigManagerErrCode) &&
                Object.Equals(MediaConnectionStatus, other.MediaConnectionStatus) &&
                Object.Equals(MacAddress, other.MacAddress) &&
                Object.Equals(NetConnectionId, other.NetConnectionId) &&
                Object.Equals(Description, other.Description) &&
                Object.Equals(PnpDeviceId, other.PnpDeviceId) &&
                Object.Equals(ErrorDescription, other.ErrorDescription) &&
                Object.Equals(Availability, other.Availability) &&
                Object.Equals(DeviceStatusStr, other.DeviceStatusStr);
        }

        /// <summary>
        /// Equals override
        /// </summary>
        /// <param name="other">An other object</param>
        /// <returns>True if equals</returns>
        public override bool Equals(Object other)
        {
            // This is a reference comparison, used as a shortcut. Non-HwSettings objects become
            // null through the as cast and so return false.
            if (other == this)
                return true;
            return Equals(other as HwSettings);
        }

        /// <summary>
        /// Provides a hash code for this object
        /// </summary>
        /// <returns>Hash code for this object</returns>
        public override int GetHashCode()
        {
            // Hashes only PnpDeviceId and Description, which Equals also compares, so equal
            // instances hash alike. It throws if either of them is null.
            var ret = PnpDeviceId.GetHashCode();
            return ret + ((ret * 17) + Description.GetHashCode());
        }

        /// <summary>
        /// Represent self as a string
        /// </summary>
        /// <returns>String form of self</returns>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Each line ends in "\n\r", and the output begins with a newline.
            sb.AppendFormat("\nEnabled: {0}\n\r", Enabled);
            sb.AppendFormat("LastErrorCode: {0}\n\r", LastErrorCode);
            sb.AppendFormat("ConfigManagerErrCode: {0}\n\r", ConfigManagerErrCode);
            sb.AppendFormat("MediaConnectionStatus: {0}\n\r", MediaConnectionStatus);
            sb.AppendFormat("MacAddress: {0}\n\r", MacAddress);
            sb.AppendFormat("NetConnectionId: \"{0}\"\n\r", NetConnectionId);
            sb.AppendFormat("Description: \"{0}\"\n\r", Description);
            sb.AppendFormat("PnpDeviceId: \"{0}\"\n\r", PnpDeviceId);
            sb.AppendFormat("ErrorDescription: \"{0}\"\n\r", ErrorDescription);
            sb.AppendFormat("Availability: {0}\n\r", Availability);
            sb.AppendFormat("DeviceStatusStr: \"{0}\"\n\r", DeviceStatusStr);
            return sb.ToString();
        }
    }
}
