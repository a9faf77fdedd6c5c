namespace PRIRORA.SolraLor.AllowedDevices.Xml
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// XML implementation of the Allowed Devices configuration file. This data structure is subject to change.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "AllowedDevicesConfig")]
    public class AllowedDevicesConfigXml
    {
        public AllowedDevicesConfigXml()
        {
            
        }

        /// <summary>
        /// Must parse to exactly 1.0.0 to select a translator. A missing or unparsable value makes
        /// the whole file ignored.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Null when absent, and the V1 translator then returns no configuration.
        /// </summary>
        public List<DeviceXml> AllowedDevices { get; set; }
    }
}
