namespace PRIRORA.SolraLor.AllowedDevices.Xml
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// XML implementation of the RestrictedRxChannels section in the Allowed Devices configuration file.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "RestrictedRxChannels")]
    public class RestrictedRxChannelsXml
    {
        public RestrictedRxChannelsXml()
        {
            
        }

        /// <summary>
        /// Each section is optional. AES and GPIO need explicit element names because the property
        /// names differ in case.
        /// </summary>
        public RestrictedRxChannelsListXml Audio { get; set; }

        [XmlElement("AES")]
        public RestrictedRxChannelsListXml Aes { get; set; }

        [XmlElement("GPIO")]
        public RestrictedRxChannelsListXml Gpio { get; set; }
    }
}
