namespace PRIRORA.SolraLor.AllowedDevices.Xml
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// XML implementation of a device represented in the the Allowed Devices configuration file.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "Device")]
    public class DeviceXml
    {
        public DeviceXml()
        {
            
        }

        /// <summary>
        /// Only the first device with a given name is used; later duplicates are skipped.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Null leaves the device allowed with no restricted receive channels.
        /// </summary>
        public RestrictedRxChannelsXml RestrictedRxChannels { get; set; }
    }
}
