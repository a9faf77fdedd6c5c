using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice
{
    /// <summary>
	///	<para> Event arguments carrying the settings of a set of
    ///  devices.</para>
	///</summary>
    [DataContract]
    public class DevicesSettingsEventArgs : EventArgs
	{
        [DataMember]
        private readonly DeviceSettings[] m_deviceSettings;

        public DevicesSettingsEventArgs( DeviceSettings[] deviceSettings )
        {
            // The caller's array is stored by reference, not copied.
            m_deviceSettings = deviceSettings;
        }

        /// <summary>
		///	Returns a copy of the device settings.
		///	</summary>
        public DeviceSettings[] DevicesSettings
        {
            // Shallow copy; a null array throws NullReferenceException.
            get { return (DeviceSettings[]) m_deviceSettings.Clone(); }
        }
	}
}
